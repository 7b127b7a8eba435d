/*
 * Base form for bill screens. Its fields create the top navigation bar, bottom status bar, image
 * list and context menu, the constructor docks both bars, and an edit status starting at Browse is
 * kept for derived forms.
 */
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace Torvoza.Controls {
    /// <summary>
    /// 单据界面基类：顶部导航工具栏、底部状态栏、右键菜单与编辑状态
    /// </summary>
    public class FormBill : Form {
        public enum EditStatus { Browse, New, Modify }

        // 字段初始化先于派生类的 InitializeComponent
        protected ImageList imageList1 = new ImageList();
        protected Bar barNavigation = new Bar() { Dock = DockStyle.Top };
        protected Bar barStatus = new Bar() { Dock = DockStyle.Bottom };
        protected PopupMenu popupMenuContext = new PopupMenu();

        public FormBill() {
            Controls.Add(barNavigation);
            Controls.Add(barStatus);
        }

        /// <summary>
        /// Only stored; setting it changes nothing on the form by itself.
        /// </summary>
        public EditStatus CurrentEditStatus { get; set; } = EditStatus.Browse;

        public bool StatusBarVisible {
            get { return barStatus.Visible; }
            set { barStatus.Visible = value; }
        }
    }
}
