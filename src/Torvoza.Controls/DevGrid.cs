/*
 * Grid view with keyboard row editing, hooked to the grid's KeyDown when the view is attached.
 * While the view is editable, Down on the last row appends a row and Delete removes the focused
 * data row. Before a delete, a BeforeDeleteRow handler can veto it, then an optional Yes/No prompt
 * runs, and only after both does the DataRow get deleted.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Controls {
    public class DevGridControl : GridControl { }

    /// <summary>
    /// 表格视图：可编辑时 AllowAddRow 允许在末行按向下键新增行，AllowDeleteRow 允许按 Delete 键删除焦点行
    /// </summary>
    public class DevGridView : GridView {
        public delegate bool OnBeforeDeleteRowEventHander(int rowHandle);
        public event OnBeforeDeleteRowEventHander BeforeDeleteRow;

        public bool AllowAddRow { get; set; }
        public bool AllowDeleteRow { get; set; }
        public bool AllowSetEditColumnColor { get; set; }
        public bool DisplayZeros { get; set; }
        public bool ShowDeleteMessage { get; set; }

        protected override void Attach(GridControl grid) {
            base.Attach(grid);
            grid.KeyDown += Grid_KeyDown;
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e) {
            // Works only outside cell editing, so Down inside an open editor is left to the grid.
            // With no current row, CurrentRow?.Index is null and never equals RowCount - 1.
            if (e.KeyCode == Keys.Down && AllowAddRow && OptionsBehavior.Editable && !GridControl.IsCurrentCellInEditMode && GridControl.CurrentRow?.Index == RowCount - 1) {
                e.Handled = true;
                AddNewRow();
            }
            if (e.KeyCode != Keys.Delete || !AllowDeleteRow || !OptionsBehavior.Editable || GetFocusedDataRow() == null) return;
            e.Handled = true;
            int rowHandle = GridControl.CurrentRow.Index;
            // With several handlers attached, only the last handler's return value decides.
            if (BeforeDeleteRow != null && !BeforeDeleteRow(rowHandle)) return;
            if (ShowDeleteMessage && MessageBox.Show("确定要删除当前行吗？", "", MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            // A row that was added and never saved is removed at once. Any other row stays in the
            // table marked Deleted, for a later save.
            GetFocusedDataRow().Delete();
        }
    }
}
