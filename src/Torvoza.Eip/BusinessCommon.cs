/*
 * Shared business helpers. They list customers, optionally only those linked to a user through
 * UserCustomer, show a message box, and write operation-log rows stamped with the current user and
 * local time.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Torvoza.Core;
using Torvoza.Eip.Data;

namespace Torvoza.Eip {
    public static class BusinessCommon {
        /// <summary>
        /// 渠道列表；byRight 为 true 时只取该用户可见的渠道，filter 为追加的 AND 条件
        /// </summary>
        public static DataTable GetCustomerList(string userId, bool byRight, string filter) {
            // userId is bound as @p0 even when byRight is false and the SQL does not use it. WHERE
            // 1 = 1 lets each extra condition start with AND, so filter must be empty or begin
            // with AND, and it is pasted in raw.
            return DbHelper.Query("SELECT Customer_ID, Abbrev, Customer_Na FROM Customer WHERE 1 = 1 "
                + (byRight ? "AND Customer_ID IN (SELECT Customer_ID FROM UserCustomer WHERE UserNo = @p0) " : "")
                + filter + " ORDER BY Customer_ID", userId);
        }

        public static void ShowMessage(string text, string caption) {
            MessageBox.Show(text, caption);
        }

        /// <summary>
        /// 记录操作日志（当前用户、时间）
        /// </summary>
        public static void RecordOperateLogData(int operateType, string dllName, string moduleName, string action, string keyValue, string remark) {
            // The time is stored as local-time text in yyyy-MM-dd HH:mm:ss form, which sorts in
            // date order. The user is null if GlobalObject.UserID was never set.
            DbHelper.Execute("INSERT INTO OperateLog (UserNo, OperateType, DllName, ModuleName, Action, KeyValue, Remark, OperateTime) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                GlobalObject.UserID, operateType, dllName, moduleName, action, keyValue, remark, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
        }
    }
}
