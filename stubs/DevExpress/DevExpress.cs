// Stand-in for the DevExpress WinForms controls, which no registry here serves: a plain replacement on
// System.Windows.Forms with only the members that the module and its framework call. GridControl is a
// DataGridView and GridView works on it; the bar items are ToolStrip buttons.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

namespace DevExpress.Utils {
    /// <summary>
    /// These options are only stored; the stub grid never reads them, so no footer, group panel or
    /// column auto-width ever appears. In DevExpress they change the grid, and ShowGroupPanel and
    /// ColumnAutoWidth default to true there.
    /// </summary>
    public class ViewOptions {
        public bool ShowFooter { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool ColumnAutoWidth { get; set; }
    }
    public class BehaviorOptions {
        public bool Editable { get; set; } = true;
    }
    public class ColumnOptions {
        public bool AllowEdit { get; set; } = true;
    }
}

namespace DevExpress.XtraBars {
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    public class ItemClickEventArgs : EventArgs {
        public ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }
    public class BarItem : ToolStripButton {
        public string Caption { get => Text; set => Text = value; }
        public Image Glyph { get => Image; set => Image = value; }
        public event ItemClickEventHandler ItemClick;
        public new void PerformClick() {
            if (Enabled) base.PerformClick();
        }
        protected override void OnClick(EventArgs e) {
            base.OnClick(e);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }
    public class Bar : ToolStrip { }
    public class BarDockControl : Control { }
    public class PopupMenu : ContextMenuStrip, ISupportInitialize {
        public void BeginInit() { }
        public void EndInit() { }
    }
    public class BarManager : Component, ISupportInitialize {
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        /// <summary>
        /// Form is only stored and DockControls is never used. The DevExpress BarManager hosts and
        /// docks its bars on that form, while here the bars are plain ToolStrips that the form adds
        /// to itself.
        /// </summary>
        public Control Form { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Controls {
    public enum TextEditStyles { Standard, HideTextEditor }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
    public class ButtonPressedEventArgs : EventArgs { }
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
    public class BaseContainerValidateEditorEventArgs : EventArgs {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository {
    public class RepositoryItem { }
    public class RepositoryItemButtonEdit : RepositoryItem {
        public event ButtonPressedEventHandler ButtonClick;
        internal void PerformClick() => ButtonClick?.Invoke(this, new ButtonPressedEventArgs());
    }
    /// <summary>以下拉列表编辑（不可输入，即 HideTextEditor）</summary>
    public class RepositoryItemComboBox : RepositoryItem {
        public List<object> Items { get; } = new List<object>();
        /// <summary>
        /// Stored only. The grid always edits these columns as a drop-down list cell that allows no
        /// typing, whereas in DevExpress the Standard style lets text be typed.
        /// </summary>
        public TextEditStyles TextEditStyle { get; set; }
    }
}

namespace DevExpress.XtraGrid {
    public class GridControl : DataGridView {
        BaseView mainView;
        public BaseView MainView {
            get => mainView;
            set { mainView = value; ((Views.Grid.GridView)value).GridControl = this; }
        }
        public List<BaseView> ViewCollection { get; } = new List<BaseView>();
        protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick) {
            // When ValidateRow fails, the current row is kept with no message. DevExpress by
            // default also shows an error message box.
            if (CurrentCell != null && rowIndex != CurrentCell.RowIndex && !((Views.Grid.GridView)mainView).CanLeaveRow()) return false;
            return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
        }
    }
}

namespace DevExpress.XtraGrid.Columns {
    public class GridColumn {
        internal GridColumn(DataGridViewColumn column) { Column = column; }
        internal DataGridViewColumn Column { get; }
        public string FieldName => Column.DataPropertyName;
        public string Caption { get => Column.HeaderText; set => Column.HeaderText = value; }
        public int Width { get => Column.Width; set => Column.Width = value; }
        public bool Visible { get => Column.Visible; set => Column.Visible = value; }
        public RepositoryItem ColumnEdit { get; set; }
        public ColumnOptions OptionsColumn { get; } = new ColumnOptions();
    }
    public class GridColumnCollection : List<GridColumn> {
        internal GridColumnCollection(IEnumerable<GridColumn> columns) : base(columns) { }
        public GridColumn this[string fieldName] => Find(c => c.FieldName == fieldName);
    }
}

namespace DevExpress.XtraGrid.Views.Base {
    public class BaseView : Component, ISupportInitialize {
        public string Name { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public class FocusedRowChangedEventArgs : EventArgs { }
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public class FocusedColumnChangedEventArgs : EventArgs {
        public FocusedColumnChangedEventArgs(GridColumn focusedColumn) { FocusedColumn = focusedColumn; }
        public GridColumn FocusedColumn { get; }
    }
    public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);
    public class ValidateRowEventArgs : EventArgs {
        public bool Valid { get; set; } = true;
    }
}

namespace DevExpress.XtraGrid.Views.Grid {
    public enum DrawFocusRectStyle { CellFocus, RowFocus }
    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);
    public class InitNewRowEventArgs : EventArgs {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    /// <summary>
    /// 行句柄即 DataGridView 的行号。RepositoryItemButtonEdit 列：F4 即按其按钮；
    /// RepositoryItemComboBox 列：进入单元格时换成下拉单元格。
    /// </summary>
    public class GridView : BaseView {
        GridControl grid;
        int focusedRow = -1;
        DataGridViewColumn focusedColumn;
        object validatedValue;
        bool rowModified;
        public ViewOptions OptionsView { get; } = new ViewOptions();
        public BehaviorOptions OptionsBehavior { get; } = new BehaviorOptions();
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event ValidateRowEventHandler ValidateRow;
        public event InitNewRowEventHandler InitNewRow;

        public GridControl GridControl {
            get => grid;
            set {
                if (grid == value) return;
                grid = value;
                Attach(grid);
            }
        }

        protected virtual void Attach(GridControl grid) {
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.CurrentCellChanged += Grid_CurrentCellChanged;
            grid.CellBeginEdit += (s, e) => e.Cancel = !CanEdit(Wrap(grid.Columns[e.ColumnIndex]));
            // 复选框单元格不经 CellBeginEdit：点击或按键前按是否可编辑设置只读
            grid.CellMouseDown += (s, e) => {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0) grid[e.ColumnIndex, e.RowIndex].ReadOnly = !CanEdit(Wrap(grid.Columns[e.ColumnIndex]));
            };
            grid.KeyDown += (s, e) => {
                if (grid.CurrentCell != null) grid.CurrentCell.ReadOnly = !CanEdit(FocusedColumn);
            };
            grid.CellValidating += Grid_CellValidating;
            grid.CellEndEdit += (s, e) => {
                if (validatedValue != null) grid[e.ColumnIndex, e.RowIndex].Value = validatedValue;
                validatedValue = null;
            };
            grid.CellValueChanged += (s, e) => rowModified |= e.RowIndex == focusedRow;
            grid.KeyDown += ButtonEdit_KeyDown;
            grid.EditingControlShowing += (s, e) => {
                e.Control.KeyDown -= ButtonEdit_KeyDown;
                e.Control.KeyDown += ButtonEdit_KeyDown;
            };
            grid.DataError += (s, e) => e.ThrowException = false;
        }

        static GridColumn Wrap(DataGridViewColumn column) => (GridColumn)(column.Tag ?? (column.Tag = new GridColumn(column)));
        bool CanEdit(GridColumn col) => OptionsBehavior.Editable && col.OptionsColumn.AllowEdit;

        private void Grid_CurrentCellChanged(object sender, EventArgs e) {
            DataGridViewCell cell = grid.CurrentCell;
            int row = cell == null ? -1 : cell.RowIndex;
            DataGridViewColumn column = cell?.OwningColumn;
            if (row != focusedRow) {
                focusedRow = row;
                rowModified = false;
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs());
            }
            if (column != focusedColumn) {
                focusedColumn = column;
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(column == null ? null : Wrap(column)));
            }
            RepositoryItemComboBox combo = column == null ? null : Wrap(column).ColumnEdit as RepositoryItemComboBox;
            if (combo != null && grid.CurrentCell == cell) {
                DataGridViewComboBoxCell comboCell = cell as DataGridViewComboBoxCell;
                if (comboCell == null) {
                    grid.Rows[row].Cells.RemoveAt(column.Index);
                    grid.Rows[row].Cells.Insert(column.Index, comboCell = new DataGridViewComboBoxCell());
                    grid.CurrentCell = comboCell;
                }
                comboCell.Items.Clear();
                comboCell.Items.AddRange(combo.Items.ToArray());
            }
        }

        // F4 即按 RepositoryItemButtonEdit 的按钮，先放弃单元格中的输入
        private void ButtonEdit_KeyDown(object sender, KeyEventArgs e) {
            RepositoryItemButtonEdit button = FocusedColumn?.ColumnEdit as RepositoryItemButtonEdit;
            if (e.KeyCode != Keys.F4 || button == null || !CanEdit(FocusedColumn)) return;
            e.Handled = true;
            grid.CancelEdit();
            grid.EndEdit();
            button.PerformClick();
        }

        private void Grid_CellValidating(object sender, DataGridViewCellValidatingEventArgs e) {
            if (!grid.IsCurrentCellInEditMode) return;
            BaseContainerValidateEditorEventArgs args = new BaseContainerValidateEditorEventArgs(e.FormattedValue);
            ValidatingEditor?.Invoke(this, args);
            e.Cancel = !args.Valid;
            grid[e.ColumnIndex, e.RowIndex].ErrorText = args.Valid ? "" : args.ErrorText;
            validatedValue = args.Valid ? args.Value : null;
        }

        /// <summary>
        /// 离开已修改的行前，先验证编辑器，再引发 ValidateRow；无效则留在该行
        /// </summary>
        internal bool CanLeaveRow() {
            if (!ValidateEditor()) return false;
            if (!rowModified) return true;
            ValidateRowEventArgs args = new ValidateRowEventArgs();
            ValidateRow?.Invoke(this, args);
            rowModified = !args.Valid;
            return args.Valid;
        }

        public GridColumnCollection Columns => new GridColumnCollection(grid.Columns.Cast<DataGridViewColumn>().Select(Wrap));
        public GridColumn FocusedColumn {
            get => grid.CurrentCell == null ? null : Wrap(grid.CurrentCell.OwningColumn);
            set => grid.CurrentCell = grid.CurrentRow.Cells[value.Column.Index];
        }
        public DrawFocusRectStyle FocusRectStyle {
            get => grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? DrawFocusRectStyle.RowFocus : DrawFocusRectStyle.CellFocus;
            // Here the style switches the grid between full-row and single-cell selection. In
            // DevExpress it only sets how the focus rectangle is drawn.
            set => grid.SelectionMode = value == DrawFocusRectStyle.RowFocus ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
        }
        public int RowCount => grid.Rows.Count;
        public bool HasColumnErrors => grid.CurrentRow != null && grid.CurrentRow.Cells.Cast<DataGridViewCell>().Any(c => c.ErrorText != "");

        public bool ValidateEditor() => !grid.IsCurrentCellInEditMode || grid.EndEdit();
        public void PostEditor() => grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        public void UpdateCurrentRow() {
            grid.EndEdit();
            grid.BindingContext[grid.DataSource].EndCurrentEdit();
        }
        public void BestFitColumns() => grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        /// <summary>
        /// 先验证当前行，再在绑定的 DataTable 末尾新增一行并聚焦
        /// </summary>
        public void AddNewRow() {
            if (grid.CurrentCell != null && !CanLeaveRow()) return;
            // Requires a DataTable as DataSource and adds the row to it at once. DevExpress also
            // accepts other sources, such as a DataView, and keeps a new row pending until it is
            // posted.
            DataTable dt = (DataTable)grid.DataSource;
            dt.Rows.Add(dt.NewRow());
            int rowHandle = grid.Rows.Count - 1;
            grid.CurrentCell = grid.Rows[rowHandle].Cells[grid.CurrentCell?.ColumnIndex ?? 0];
            InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowHandle));
        }
        public DataRow GetFocusedDataRow() => (grid.CurrentRow?.DataBoundItem as DataRowView)?.Row;
        public object GetFocusedRowCellValue(string fieldName) => grid.CurrentRow?.Cells[fieldName].Value;
        public void SetFocusedRowCellValue(string fieldName, object value) => SetRowCellValue(grid.CurrentRow.Index, fieldName, value);
        public void SetRowCellValue(int rowHandle, string fieldName, object value) => grid.Rows[rowHandle].Cells[fieldName].Value = value;
        /// <summary>
        /// A null column throws here. In DevExpress, SetColumnError with a null column sets an
        /// error for the whole row.
        /// </summary>
        public void SetColumnError(GridColumn column, string errorText) => grid.CurrentRow.Cells[column.Column.Index].ErrorText = errorText;
        public void ClearColumnErrors() {
            if (grid.CurrentRow == null) return;
            foreach (DataGridViewCell cell in grid.CurrentRow.Cells) cell.ErrorText = "";
        }
    }
}
