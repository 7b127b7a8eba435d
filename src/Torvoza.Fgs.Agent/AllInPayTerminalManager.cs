/*
 * Data access for payment terminal records. Find returns the terminals of the customers linked to
 * a user. Save writes a table's pending changes back in one transaction, and
 * SetEnableDisableStatus toggles a single terminal.
 */
using System.Data;
using Mono.Data.Sqlite;
using Regent.Generic;
using Torvoza.Eip.Data;

namespace Torvoza.Fgs.Agent {
    /// <summary>
    /// 通联扫码支付终端信息
    /// </summary>
    public static class AllInPayTerminalManager {
        /// <summary>
        /// 首表的 UserNo 为用户，返回该用户渠道的终端
        /// </summary>
        public static DataSet Find(DataSet ds) {
            DataSet result = new DataSet();
            // The user comes from the UserNo column of the first row of the first table, so an
            // empty set throws. The inner JOIN drops terminals whose customer row is missing. Rows
            // come sorted by customer, then by terminal number.
            result.Tables.Add(DbHelper.Query("SELECT t.Customer_ID, c.Abbrev, t.MachineID, t.TermNo, t.Enable FROM AllInPayTerminalInfo t "
                + "JOIN Customer c ON c.Customer_ID = t.Customer_ID "
                + "WHERE t.Customer_ID IN (SELECT Customer_ID FROM UserCustomer WHERE UserNo = @p0) ORDER BY t.Customer_ID, t.TermNo",
                ConvertService.ConvertToString(ds.Tables[0].Rows[0]["UserNo"])));
            return result;
        }

        /// <summary>
        /// 在一个事务中保存 AllInPayTerminalInfo 的新增、修改、删除行
        /// </summary>
        public static void Save(DataSet ds) {
            // The table must be named AllInPayTerminalInfo within the set. Rows are matched in the
            // database by TermNo alone.
            DataTable dt = ds.Tables["AllInPayTerminalInfo"];
            using (SqliteConnection cn = DbHelper.Open())
            using (SqliteTransaction tran = cn.BeginTransaction()) {
                // Deletes run first, then updates, then inserts. This way a terminal number freed
                // by a delete or by a rename can be reused by a new row in the same save.
                foreach (DataRow dr in dt.Select("", "", DataViewRowState.Deleted)) {
                    // Deleted rows have no current version, so the key must be read from the
                    // original version.
                    DbHelper.Command(cn, "DELETE FROM AllInPayTerminalInfo WHERE TermNo = @p0", dr["TermNo", DataRowVersion.Original]).ExecuteNonQuery();
                }
                foreach (DataRow dr in dt.Select("", "", DataViewRowState.ModifiedCurrent)) {
                    // The WHERE uses the original TermNo, so editing the number renames the
                    // existing record instead of missing it.
                    DbHelper.Command(cn, "UPDATE AllInPayTerminalInfo SET TermNo = @p0, Customer_ID = @p1, MachineID = @p2, Enable = @p3 WHERE TermNo = @p4",
                        dr["TermNo"], dr["Customer_ID"], dr["MachineID"], dr["Enable"], dr["TermNo", DataRowVersion.Original]).ExecuteNonQuery();
                }
                foreach (DataRow dr in dt.Select("", "", DataViewRowState.Added)) {
                    DbHelper.Command(cn, "INSERT INTO AllInPayTerminalInfo (TermNo, Customer_ID, MachineID, Enable) VALUES (@p0, @p1, @p2, @p3)",
                        dr["TermNo"], dr["Customer_ID"], dr["MachineID"], dr["Enable"]).ExecuteNonQuery();
                }
                // Without Commit, disposing the transaction rolls it back, so if any statement
                // throws, the table is left unchanged. Row states in the DataSet are not reset
                // here, so saving the same set again repeats the same statements.
                tran.Commit();
            }
        }

        public static void SetEnableDisableStatus(string customerId, string termNo, bool enable) {
            // Both customer and terminal number must match; if the pair does not exist, nothing
            // changes.
            DbHelper.Execute("UPDATE AllInPayTerminalInfo SET Enable = @p0 WHERE Customer_ID = @p1 AND TermNo = @p2", enable, customerId, termNo);
        }
    }
}
