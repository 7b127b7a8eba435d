/*
 * Small grid helpers: auto-sizing all columns to their cells, and refilling a combo editor's items
 * from one column of a table.
 */
using System.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Grid;
using Regent.Generic;

namespace Torvoza.Common {
    public static class GenericCommon {
        public static void GridViewBestFitColumns(GridView view) {
            view.BestFitColumns();
        }

        /// <summary>
        /// 以表数据填充下拉项；displayField 为空时取第一列
        /// </summary>
        public static void InitRepositoryItemComboBox(RepositoryItemComboBox item, DataTable table, string displayField) {
            item.Items.Clear();
            // With no display field the first column is used, so the table must have at least one
            // column.
            string field = string.IsNullOrEmpty(displayField) ? table.Columns[0].ColumnName : displayField;
            foreach (DataRow dr in table.Rows) {
                // Clearing first makes repeated calls replace the list. Null and DBNull cells
                // still appear, as empty items.
                item.Items.Add(ConvertService.ConvertToString(dr[field]));
            }
        }
    }
}
