/*
 * Returns a one-table set with the given columns from any table. where is pasted after WHERE 1 =
 * 1, so it must be empty or begin with AND.
 */
using System.Data;
using Torvoza.Eip.Data;

namespace Torvoza.Fgs.Agent {
    public static class Generic {
        /// <summary>
        /// 取表数据；where 为追加在恒真条件后的 AND 条件
        /// </summary>
        public static DataSet GetTableData(string table, string fields, string where) {
            DataSet ds = new DataSet();
            ds.Tables.Add(DbHelper.Query("SELECT " + fields + " FROM " + table + " WHERE 1 = 1 " + where));
            return ds;
        }
    }
}
