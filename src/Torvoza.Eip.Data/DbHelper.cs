/*
 * SQLite access helper. Query and Execute each open their own connection from the Eip connection
 * string, run one parameterised statement and close it. Open and Command let callers share one
 * connection, for example across a transaction.
 */
using System.Configuration;
using System.Data;
using Mono.Data.Sqlite;

namespace Torvoza.Eip.Data {
    /// <summary>
    /// 数据库访问：SQLite 代替 ERP 数据库服务器，连接串取配置文件的 Eip；参数依次为 @p0、@p1 ...
    /// </summary>
    internal static class DbHelper {
        public static SqliteConnection Open() {
            SqliteConnection cn = new SqliteConnection(ConfigurationManager.ConnectionStrings["Eip"].ConnectionString);
            cn.Open();
            return cn;
        }

        public static SqliteCommand Command(SqliteConnection cn, string sql, params object[] args) {
            SqliteCommand cmd = new SqliteCommand(sql, cn);
            for (int i = 0; i < args.Length; i++) {
                // Arguments bind by position: the first becomes @p0, the second @p1, and so on, so
                // the SQL must use exactly those names.
                cmd.Parameters.AddWithValue("@p" + i, args[i]);
            }
            return cmd;
        }

        public static DataTable Query(string sql, params object[] args) {
            DataTable dt = new DataTable();
            using (SqliteConnection cn = Open())
            using (SqliteDataAdapter da = new SqliteDataAdapter(Command(cn, sql, args))) {
                da.Fill(dt);
            }
            return dt;
        }

        public static int Execute(string sql, params object[] args) {
            using (SqliteConnection cn = Open()) {
                return Command(cn, sql, args).ExecuteNonQuery();
            }
        }
    }
}
