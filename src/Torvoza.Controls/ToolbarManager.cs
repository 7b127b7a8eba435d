/*
 * Builds toolbar buttons from a list of item kinds and switches which ones are enabled as the
 * form's edit status changes. InitToolbar must run first, because GetBarItem and SetBarItemStatus
 * only see the buttons it created and recorded by kind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Torvoza.Controls {
    public enum ToolbarItems { New, Save, Cancel, Seperator, Separator1, Disabled, Exit }

    /// <summary>
    /// 工具栏管理：按项目生成按钮，并按编辑状态设置按钮可用
    /// </summary>
    public class ToolbarManager {
        static readonly Dictionary<ToolbarItems, string> Captions = new Dictionary<ToolbarItems, string>() {
            { ToolbarItems.New, "新增(&N)" },
            { ToolbarItems.Save, "保存(&S)" },
            { ToolbarItems.Cancel, "取消(&C)" },
            { ToolbarItems.Disabled, "停用(&D)" },
            { ToolbarItems.Exit, "退出(&X)" },
        };
        readonly Bar _Bar;
        readonly ImageList _ImageList;
        readonly Dictionary<ToolbarItems, BarItem> _Items = new Dictionary<ToolbarItems, BarItem>();
        ToolbarItems[] _EditItems = new ToolbarItems[0];

        public ToolbarManager(Bar bar, ImageList imageList, Bar statusBar) {
            _Bar = bar;
            _ImageList = imageList;
        }

        /// <summary>
        /// items：工具栏按钮，依次排列；disableItems：编辑时工具栏禁用，仅这些按钮（及取消）仍可用
        /// </summary>
        public void InitToolbar(ToolbarItems[] items, ToolbarItems[] disableItems) {
            _EditItems = disableItems;
            foreach (ToolbarItems item in items) {
                string caption;
                // Kinds with no caption entry, such as Seperator and Separator1, still become
                // buttons, with an empty caption. The image is looked up in the image list by the
                // kind's name, and a missing key gives no image.
                BarItem barItem = new BarItem() {
                    Caption = Captions.TryGetValue(item, out caption) ? caption : "",
                    Glyph = _ImageList.Images[item.ToString()]
                };
                if (item == ToolbarItems.Exit) {
                    barItem.ItemClick += (s, e) => _Bar.FindForm().Close();
                }
                // If a kind is listed twice, two buttons are added, but only the last one is kept
                // for lookup and status changes.
                _Items[item] = barItem;
                _Bar.Items.Add(barItem);
            }
        }

        public BarItem GetBarItem(ToolbarItems item) {
            // Throws KeyNotFoundException for a kind that InitToolbar did not create.
            return _Items[item];
        }

        public void SetBarItemStatus(FormBill.EditStatus status) {
            bool browse = status == FormBill.EditStatus.Browse;
            foreach (KeyValuePair<ToolbarItems, BarItem> pair in _Items) {
                bool editItem = pair.Key == ToolbarItems.Save || pair.Key == ToolbarItems.Cancel;
                // In Browse, every button except Save and Cancel is enabled. In New or Modify,
                // only Save, Cancel and the disableItems kinds are enabled. For example, with
                // disableItems {Exit}, New is disabled and Exit is enabled.
                pair.Value.Enabled = browse ? !editItem : editItem || _EditItems.Contains(pair.Key);
            }
        }
    }
}
