/*
 * Reads named options from the SysOption table once per name and keeps them in a static dictionary
 * for the life of the process, so later database changes are not seen.
 */
using System.Collections.Generic;
using Regent.Generic;

namespace Torvoza.Eip.Data {
    /// <summary>
    /// 系统参数：按名称读取 SysOption 并缓存
    /// </summary>
    public static class CacheManager {
        static readonly Dictionary<string, string> _Options = new Dictionary<string, string>();

        public static string GetOption(string name) {
            string value;
            if (!_Options.TryGetValue(name, out value)) {
                System.Data.DataTable dt = DbHelper.Query("SELECT OptionValue FROM SysOption WHERE OptionName = @p0", name);
                // A missing option is cached as an empty string, so it is not queried again.
                value = GenericObject.IsHasRow(dt) ? ConvertService.ConvertToString(dt.Rows[0][0]) : "";
                _Options[name] = value;
            }
            return value;
        }
    }
}
