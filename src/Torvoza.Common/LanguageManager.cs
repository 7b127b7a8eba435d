/*
 * Sets grid column captions from a dictionary keyed by field name, passing each caption through a
 * translation hook that returns the given text unchanged.
 */
using System.Collections.Generic;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Common {
    /// <summary>
    /// 多语言：尚无翻译表，返回原文
    /// </summary>
    public static class LanguageManager {
        /// <summary>
        /// 设置列标题；hideOthers 为 true 时隐藏字典中没有的列
        /// </summary>
        public static void GridViewSetCaption(GridView view, string moduleId, Dictionary<string, string> captions, bool hideOthers) {
            foreach (GridColumn col in view.Columns) {
                string caption;
                // Columns are matched by FieldName. Columns missing from the dictionary keep their
                // caption, and are hidden only when hideOthers is true.
                if (captions.TryGetValue(col.FieldName, out caption)) {
                    col.Caption = GetLanguage(moduleId, col.FieldName, caption);
                } else if (hideOthers) {
                    col.Visible = false;
                }
            }
        }

        public static string GetLanguage(string moduleId, string key, string text) {
            return text;
        }
    }
}
