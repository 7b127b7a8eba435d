/*
 * Row test that treats a null table the same as an empty one.
 */
using System.Data;

namespace Regent.Generic {
    public static class GenericObject {
        public static bool IsHasRow(DataTable table) {
            return table != null && table.Rows.Count > 0;
        }
    }
}
