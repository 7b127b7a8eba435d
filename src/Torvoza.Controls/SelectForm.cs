/*
 * Modal picker over a DataTable, whose properties must be set before it is shown. OnLoad binds a
 * DataView of FilterTable to a read-only grid, showing only the FieldList columns with the
 * matching FieldCaptionList headers. Typing in the filter box rebuilds the view's RowFilter as a
 * substring match on FilterFieldID. OK, a double-click or Enter in the grid stores the current row
 * in DataRowReturn and closes with OK; after Cancel it stays null.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Torvoza.Controls {
    /// <summary>
    /// 选择窗口：列出 FilterTable，按 FilterFieldID 过滤；确定、双击或回车返回所选行
    /// </summary>
    public class SelectForm : Form {
        public DataTable FilterTable { get; set; }
        public string FilterFieldID { get; set; }
        public string FilterTagID { get; set; }
        public string[] FieldList { get; set; }
        public string[] FieldCaptionList { get; set; }
        public DataRow DataRowReturn { get; private set; }

        readonly Label lblFilter = new Label() { AutoSize = true };
        readonly TextBox txtFilter = new TextBox() { Width = 200 };
        readonly DataGridView dgList = new DataGridView() {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };
        /// <summary>
        /// Created in OnLoad. The filter handler writes to it, so it exists only once the form has
        /// loaded.
        /// </summary>
        DataView _View;

        public SelectForm() {
            Button btnOK = new Button() { Text = "确定" };
            Button btnCancel = new Button() { Text = "取消", DialogResult = DialogResult.Cancel };
            FlowLayoutPanel top = new FlowLayoutPanel() { Dock = DockStyle.Top, Height = 30 };
            FlowLayoutPanel bottom = new FlowLayoutPanel() { Dock = DockStyle.Bottom, Height = 32, FlowDirection = FlowDirection.RightToLeft };
            top.Controls.Add(lblFilter);
            top.Controls.Add(txtFilter);
            bottom.Controls.Add(btnCancel);
            bottom.Controls.Add(btnOK);
            Controls.Add(dgList);
            Controls.Add(top);
            Controls.Add(bottom);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            StartPosition = FormStartPosition.CenterParent;
            btnOK.Click += (s, e) => Choose();
            dgList.CellDoubleClick += (s, e) => Choose();
            // Marking Enter as handled keeps the grid from also moving to the next row before the
            // choice is made.
            dgList.KeyDown += (s, e) => {
                if (e.KeyCode == Keys.Enter) {
                    e.Handled = true;
                    Choose();
                }
            };
            txtFilter.TextChanged += (s, e) => {
                // CONVERT makes numeric fields searchable as text. Brackets, * and % are wrapped
                // in brackets so LIKE takes them literally, and quotes are doubled. For example,
                // typing 5%' gives LIKE '%5[%]''%'.
                _View.RowFilter = string.Format("CONVERT([{0}], 'System.String') LIKE '%{1}%'", FilterFieldID,
                    Regex.Replace(txtFilter.Text, @"[\[\]*%]", "[$0]").Replace("'", "''"));
            };
        }

        protected override void OnLoad(System.EventArgs e) {
            base.OnLoad(e);
            Text = "选择" + FilterTagID;
            lblFilter.Text = FilterTagID;
            ActiveControl = txtFilter;
            _View = new DataView(FilterTable);
            dgList.DataSource = _View;
            foreach (DataGridViewColumn col in dgList.Columns) {
                // FieldList must not be null. Columns it does not name are hidden.
                // FieldCaptionList is read at the same index, so it needs an entry for every shown
                // field.
                int i = System.Array.IndexOf(FieldList, col.DataPropertyName);
                col.Visible = i >= 0;
                if (i >= 0) col.HeaderText = FieldCaptionList[i];
            }
        }

        void Choose() {
            // With no current row, for example in an empty or fully filtered list, nothing happens
            // and the form stays open.
            DataRowView drv = dgList.CurrentRow?.DataBoundItem as DataRowView;
            if (drv == null) return;
            DataRowReturn = drv.Row;
            DialogResult = DialogResult.OK;
        }
    }
}
