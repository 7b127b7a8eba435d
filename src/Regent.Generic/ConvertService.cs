/*
 * Conversions that tolerate nulls: null and DBNull become an empty string or false. Any other
 * value goes through ToString or Convert.ToBoolean, and the latter throws for text such as "yes".
 */
using System;

namespace Regent.Generic {
    public static class ConvertService {
        public static string ConvertToString(object value) {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static bool ConvertToBool(object value) {
            return value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }
    }
}
