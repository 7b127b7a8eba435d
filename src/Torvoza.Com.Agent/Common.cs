/*
 * Reads the rows that match one key value. Only the key is bound as @p0; the table, field list and
 * key column are pasted into the SQL text, so they must be valid identifiers.
 */
using System.Data;
using Torvoza.Eip.Data;

namespace Torvoza.Com.Agent {
    public static class Common {
        /// <summary>
        /// 按主键取表数据；fields 为空时取所有列
        /// </summary>
        public static DataTable SelectTableDataByID(string table, string fields, string keyField, string id) {
            return DbHelper.Query("SELECT " + (string.IsNullOrEmpty(fields) ? "*" : fields) + " FROM " + table + " WHERE " + keyField + " = @p0", id);
        }
    }
}
