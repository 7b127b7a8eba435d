/*
 * Lists the current user's scan-pay terminal rows in a grid, lets them be edited in a browse/edit
 * cycle, and registers or deregisters a single terminal with a remote payment API. Load fetches
 * the rows into _DsMain, binds its first table to the grid and caches the customer list that the
 * lookup dialog and cell validation both read. The edit button switches CurrentEditStatus to New
 * and unlocks columns. Cell, row and pre-save checks cover customer IDs, 8-digit terminal numbers
 * and duplicates before Save writes the whole DataSet and accepts its changes. The enable and
 * deregister buttons are enabled only in Browse status; on a "0" response code they persist the
 * new Enable flag and accept it locally.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Controls;
using Torvoza.Common;
using Torvoza.Core;
using Torvoza.Eip;
using Torvoza.Fgs.Agent;
using Torvoza.Eip.Data;
using Regent.Generic;
using Regent.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Torvoza.Com.Agent;

namespace Torvoza.Eip {
    public class AllInPayTerminalManagerForm : Torvoza.Controls.FormBill {
        /// <summary>
        /// Holds the DataSet returned by Find; its first table is the grid's data source, and Save,
        /// ValidateRow and SetEnableDisableStatus all work on that same table, so replacing it
        /// requires rebinding the grid.
        /// </summary>
        DataSet _DsMain = null;
        /// <summary>
        /// Customer list loaded once, on the first Load; both the lookup dialog and the Customer_ID
        /// cell validation read it.
        /// </summary>
        DataTable dtCustomer;
        /// <summary>
        /// Caches each customer's machine-number table, with a blank first row, keyed by customer
        /// ID; AddMachineControl fills it lazily and nothing here clears it, so each customer's
        /// list is queried at most once per form instance.
        /// </summary>
        readonly Dictionary<string, DataTable> dictCustMachine = new Dictionary<string, DataTable>();
        private const string MAINTABLE = "AllInPayTerminalInfo";
        ToolbarManager _BarManager = null;
        private const string ModuleID = "AllInPayTerminalManager";
        // 通联扫码支付请求接口；设为静态变量，刷新界面后，继续使用上一次修改的URL
        static string AllInPayApiUrl = "http://payservice.example/PayService/";

        private Torvoza.Controls.DevGridControl dgTerminal;
        private Torvoza.Controls.DevGridView gvTerminal;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.BarDockControl barDockControl1;
        private DevExpress.XtraBars.BarDockControl barDockControl2;
        private DevExpress.XtraBars.BarDockControl barDockControl3;
        private DevExpress.XtraBars.BarDockControl barDockControl4;
        private System.ComponentModel.IContainer components = null;

        #region 构造函数、事件
        public AllInPayTerminalManagerForm() {
            InitializeComponent();
            this.Load += new EventHandler(this.AllInPayTerminalManagerForm_Load);
            StatusBarVisible = false;
            // Runs after InitializeComponent, so it overrides the designer's ShowFooter = true.
            gvTerminal.OptionsView.ShowFooter = false;
        }
        private void AllInPayTerminalManagerForm_Load(object sender, EventArgs e) {
            ToolbarSetting();
            // Load can run again on an existing grid, so old rows are cleared before the new fetch
            // is bound.
            if (dgTerminal.DataSource != null) {
                (dgTerminal.DataSource as DataTable).Rows.Clear();
            }
            // Find takes its query parameter as a one-row DataSet whose single "UserNo" column
            // carries the logged-in user ID.
            DataTable dtUser = new DataTable();
            dtUser.Columns.Add("UserNo", typeof(string));
            DataRow drUser = dtUser.NewRow();
            drUser["UserNo"] = GlobalObject.UserID;
            dtUser.Rows.Add(drUser);
            DataSet dsUser = new DataSet();
            dsUser.Tables.Add(dtUser);
            _DsMain = Torvoza.Fgs.Agent.AllInPayTerminalManager.Find(dsUser);
            // Marks every fetched row Unchanged, so GetChanges(Added) in ValidateRow and
            // RejectChanges on Cancel see only the user's own edits.
            _DsMain.AcceptChanges();
            dgTerminal.DataSource = _DsMain.Tables[0];
            Dictionary<string, string> dict = new Dictionary<string, string>() { 
                { "Customer_ID", "渠道编号" }, 
                { "Abbrev", "渠道简称" }, 
                { "MachineID", "机器号" }, 
                { "TermNo", "终端号" }, 
                { "Enable", "启用" }, 
            };
            LanguageManager.GridViewSetCaption(this.gvTerminal, ModuleID, dict, true);

            // 渠道编号
            RepositoryItemButtonEdit ribeCust = new RepositoryItemButtonEdit();
            // The button on the customer cell opens the lookup dialog in RibeCust_ButtonClick.
            ribeCust.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(RibeCust_ButtonClick);
            gvTerminal.Columns["Customer_ID"].ColumnEdit = ribeCust;
            gvTerminal.BestFitColumns();
            if (dtCustomer == null) {
                dtCustomer = BusinessCommon.GetCustomerList(GlobalObject.UserID, true, null);
            }
            // Sets the toolbar for the inherited status; the lines below then force the grid
            // read-only whatever that status is, until the edit button is pressed.
            SetControlStatus(CurrentEditStatus);

            gvTerminal.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            gvTerminal.OptionsBehavior.Editable = false;
            gvTerminal.AllowAddRow = false;
            GenericCommon.GridViewBestFitColumns(gvTerminal);
            // Customer_ID and MachineID are widened by 15 px, then every column except Enable is
            // raised to at least 80 px; for example, a best-fit Customer_ID of 50 becomes 65 and
            // then 80, while a MachineID of 90 becomes 105.
            int colMinWidth = 80;
            foreach (GridColumn col in gvTerminal.Columns) {
                col.OptionsColumn.AllowEdit = false;
                if (new string[] { "Customer_ID", "MachineID" }.Contains(col.FieldName)) {
                    col.Width += 15;
                }
                if (col.FieldName != "Enable" && col.Width < colMinWidth) {
                    col.Width = colMinWidth;
                }
            }
            // 请求接口地址
            string apiUrl = CacheManager.GetOption("AllInPayApiUrl");
            if (!string.IsNullOrWhiteSpace(apiUrl)) {
                AllInPayApiUrl = apiUrl;
            }
        }
        #endregion
        #region 工具栏操作
        /// <summary>
        /// Reuses base toolbar slots under new captions: New becomes the edit button, Seperator
        /// becomes enable (with the CheckBox glyph) and Disabled becomes deregister.
        /// </summary>
        private void ToolbarSetting() {
            _BarManager = new ToolbarManager(barNavigation, this.imageList1, barStatus);
            ToolbarItems[] arrMain ={
                ToolbarItems.New,
                ToolbarItems.Save,
                ToolbarItems.Cancel,
                ToolbarItems.Seperator,
                ToolbarItems.Disabled,
                ToolbarItems.Exit
                                  };
            ToolbarItems[] arrDisable ={
                ToolbarItems.Exit,
                ToolbarItems.Separator1,
                ToolbarItems.Save
                                       };
            _BarManager.InitToolbar(arrMain, arrDisable);
            _BarManager.GetBarItem(ToolbarItems.New).Caption = "编辑(&E)";
            _BarManager.GetBarItem(ToolbarItems.New).ItemClick += new ItemClickEventHandler(ToolbarNew_Click);
            _BarManager.GetBarItem(ToolbarItems.Save).ItemClick += new ItemClickEventHandler(ToolbarSave_Click);
            _BarManager.GetBarItem(ToolbarItems.Cancel).ItemClick += new ItemClickEventHandler(ToolbarCancel_Click);
            _BarManager.GetBarItem(ToolbarItems.Seperator).Caption = "启用";
            _BarManager.GetBarItem(ToolbarItems.Seperator).Glyph = this.imageList1.Images["CheckBox"];
            _BarManager.GetBarItem(ToolbarItems.Seperator).ItemClick += ToolbarEnable_Click;
            _BarManager.GetBarItem(ToolbarItems.Disabled).Caption = "注销";
            _BarManager.GetBarItem(ToolbarItems.Disabled).ItemClick += ToolbarDisable_Click;
            }
        private void ToolbarSave_Click(object sender, ItemClickEventArgs e) {
            // Posts the active cell editor and commits the current row to the DataTable first, so
            // that ValidateRow's duplicate check and CheckBeforeSave see the latest values.
            if (gvTerminal.ValidateEditor()) {
                gvTerminal.PostEditor();
                gvTerminal.UpdateCurrentRow();
                if (gvTerminal.HasColumnErrors == false) {
                    if (this.CheckBeforeSave() == false)
                        return;

                    // The first table is renamed to MAINTABLE before the DataSet goes to Save. If
                    // Save throws, the lines after it do not run, so the form stays in edit status
                    // with its changes still pending.
                    _DsMain.Tables[0].TableName = MAINTABLE;
                    Torvoza.Fgs.Agent.AllInPayTerminalManager.Save(_DsMain);
                    _DsMain.AcceptChanges();
                    CurrentEditStatus = Torvoza.Controls.FormBill.EditStatus.Browse;
                    SetControlStatus(CurrentEditStatus);

                    // 操作日志
                    BusinessCommon.RecordOperateLogData(0
                                                        , "Torvoza.Eip.AllInPayTerminalManager.dll"
                                                        , "通联扫码支付终端信息配置"
                                                        , "保存"
                                                        , ""
                                                        , "");
                }
            }
        }
        /// <summary>
        /// Walks the rows backwards because Delete on an Added row removes it from Rows, which
        /// would shift the indexes of later rows in a forward loop. Rows with all four fields empty
        /// are dropped silently. Any other row needs a customer and a terminal number, and the
        /// first failing row stops the save with a message.
        /// </summary>
        bool CheckBeforeSave() {
            DataTable dt = (dgTerminal.DataSource as DataTable);
            for (int i = dt.Rows.Count - 1; i >= 0; i--) {
                DataRow dr = dt.Rows[i];
                // 跳过已删除的行
                if (dr.RowState == DataRowState.Deleted || dr.RowState == DataRowState.Detached) continue;
                string customerId = ConvertService.ConvertToString(dr["Customer_ID"]);
                string abbrev = ConvertService.ConvertToString(dr["Abbrev"]);
                string machineId = ConvertService.ConvertToString(dr["MachineID"]);
                string termNo = ConvertService.ConvertToString(dr["TermNo"]);
                if (string.IsNullOrEmpty(customerId) && string.IsNullOrEmpty(abbrev)
                    && string.IsNullOrEmpty(machineId) && string.IsNullOrEmpty(termNo)) {
                    dr.Delete();
                    continue;
                }
                if (string.IsNullOrEmpty(customerId)) {
                    BusinessCommon.ShowMessage("渠道不能为空，请检查！", "");
                    return false;
                }
                if (string.IsNullOrEmpty(termNo)) {
                    BusinessCommon.ShowMessage("终端号不能为空，请检查！", "");
                    return false;
                }
            }
            // DefaultView shows current rows only, so deleted rows are skipped; for example,
            // terminal numbers 12345678, 12345678 and 87654321 give a view count of 3 against 2
            // distinct values, and the save is refused.
            if (dt.DefaultView.Count != dt.DefaultView.ToTable(true, new string[] { "TermNo" }).Rows.Count) {
                BusinessCommon.ShowMessage("终端号不能重复，请检查！", "");
                return false;
            }
            return true;
        }
        #endregion
        #region 状态设置
        /// <summary>
        /// New and Modify unlock every column except Abbrev, which is filled from the chosen
        /// customer, and Enable, which changes only through the remote call. Enable and deregister
        /// are enabled only in Browse, so that call never runs while an edit session is open.
        /// </summary>
        private void SetControlStatus(Torvoza.Controls.FormBill.EditStatus currentEditStatus) {
            switch (currentEditStatus) {
                case Torvoza.Controls.FormBill.EditStatus.Browse:
                    SetControlStatus(false);
                    break;
                case Torvoza.Controls.FormBill.EditStatus.New:
                case Torvoza.Controls.FormBill.EditStatus.Modify:
                    SetControlStatus(true);
                    gvTerminal.Columns["Abbrev"].OptionsColumn.AllowEdit = false;
                    gvTerminal.Columns["Enable"].OptionsColumn.AllowEdit = false;
                    break;
            }
            _BarManager.SetBarItemStatus(currentEditStatus);
            _BarManager.GetBarItem(ToolbarItems.Seperator).Enabled = currentEditStatus == Torvoza.Controls.FormBill.EditStatus.Browse;
            _BarManager.GetBarItem(ToolbarItems.Disabled).Enabled = currentEditStatus == Torvoza.Controls.FormBill.EditStatus.Browse;
        }
        /// <summary>
        /// Grid editability, new-row entry and every column's AllowEdit are switched together so
        /// they cannot disagree.
        /// </summary>
        private void SetControlStatus(bool bl) {
            gvTerminal.OptionsBehavior.Editable = bl;
            gvTerminal.AllowAddRow = bl;
            foreach (GridColumn col in gvTerminal.Columns) {
                col.OptionsColumn.AllowEdit = bl;
            }
        }
        #endregion
        /// <summary>
        /// 客户回发  根据客户带出客户简称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RibeCust_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            SelectForm dlg = new SelectForm();
            dlg.FilterTable = dtCustomer;
            dlg.FilterFieldID = "Customer_ID";
            dlg.FilterTagID = "渠道编号";
            dlg.FieldCaptionList = new string[] { 
                "渠道编号",
                "渠道简称",
                "渠道名称"
            };
            dlg.FieldList = new string[]{
                    "Customer_ID",
                    "Abbrev",
                    "Customer_Na"
                };
            // On OK the trimmed ID and abbreviation from the chosen customer row are written into
            // the focused grid row.
            if (dlg.ShowDialog() == DialogResult.OK) {
                gvTerminal.SetFocusedRowCellValue("Customer_ID", ConvertService.ConvertToString(dlg.DataRowReturn["Customer_ID"]).Trim());
                gvTerminal.SetFocusedRowCellValue("Abbrev", ConvertService.ConvertToString(dlg.DataRowReturn["Abbrev"]).Trim());
                gvTerminal.ValidateEditor();
            }
        }

        /// <summary>
        /// RejectChanges restores every row to its state at the last AcceptChanges: added rows
        /// vanish, and modified and deleted rows come back; errors from the duplicate check are
        /// cleared as well.
        /// </summary>
        private void ToolbarCancel_Click(object sender, ItemClickEventArgs e) {
            CurrentEditStatus = Torvoza.Controls.FormBill.EditStatus.Browse;
            SetControlStatus(CurrentEditStatus);
            gvTerminal.ClearColumnErrors();
            (dgTerminal.DataSource as DataTable).RejectChanges();
        }

        /// <summary>
        /// Calls the row-focus handler directly, with null arguments it never reads, so the focused
        /// row's enabled/locked state applies at once; an empty grid gets a first row to type into.
        /// </summary>
        private void ToolbarNew_Click(object sender, ItemClickEventArgs e) {
            CurrentEditStatus = Torvoza.Controls.FormBill.EditStatus.New;
            SetControlStatus(CurrentEditStatus);
            // 新增行焦点处理
            GvTerminal_FocusedRowChanged(null, null);
            if (gvTerminal.RowCount == 0) {
                gvTerminal.AddNewRow();
            }
        }

        private void GvTerminal_InitNewRow(object sender, InitNewRowEventArgs e) {
            // 设置焦点列，并将是否启用设置默认值为false
            gvTerminal.FocusedColumn = gvTerminal.Columns["Customer_ID"];
            // A new row starts with Enable false, so it stays editable and deletable until it is
            // registered through the toolbar.
            gvTerminal.SetRowCellValue(e.RowHandle, "Enable", false);
        }

        /// <summary>
        /// Checks the Enable flag of the focused row and refuses, with a message, to delete a
        /// terminal that is enabled.
        /// </summary>
        private bool GvTerminal_BeforeDeleteRow(int rowHandle) {
            if (ConvertService.ConvertToBool(gvTerminal.GetFocusedRowCellValue("Enable"))) {
                BusinessCommon.ShowMessage("该终端信息已被启用，不能删除！", "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Trailing spaces are trimmed. A customer ID must match the cached list case-insensitively
        /// and is replaced by the list's own spelling, with Abbrev filled in; for example, "c001 "
        /// is stored as "C001" if the list holds "C001". A terminal number must be exactly eight
        /// digits, so "1234567" is rejected and "12345678" passes. Empty values skip both checks,
        /// and CheckBeforeSave catches them at save.
        /// </summary>
        private void GvTerminal_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e) {
            gvTerminal.ClearColumnErrors();
            string Value = ConvertService.ConvertToString(e.Value).TrimEnd();
            if (gvTerminal.FocusedColumn.FieldName == "Customer_ID" && !string.IsNullOrEmpty(Value)) {
                DataRow r = dtCustomer.AsEnumerable().FirstOrDefault(x => ConvertService.ConvertToString(x["Customer_ID"]).TrimEnd().Equals(Value, StringComparison.OrdinalIgnoreCase));
                if (r == null) {
                    e.Valid = false;
                    e.ErrorText = "该渠道编号不存在";
                    return;
                }
                Value = ConvertService.ConvertToString(r["Customer_ID"]).Trim();
                gvTerminal.SetFocusedRowCellValue("Abbrev", ConvertService.ConvertToString(r["Abbrev"]).Trim());
            } else if (gvTerminal.FocusedColumn.FieldName == "TermNo" && !string.IsNullOrEmpty(Value)) {
                if (!Regex.IsMatch(Value, "^\\d{8}$")) {
                    e.Valid = false;
                    e.ErrorText = "终端号必须是8位数字";
                    return;
                }
            }
            e.Value = Value;
        }

        /// <summary>
        /// Duplicates among added rows alone also block adding further rows; otherwise the whole
        /// table is checked. For example, an existing 11111111 plus a new 11111111 passes the first
        /// check, but the full view has 2 rows against 1 distinct value, so the row is marked
        /// invalid.
        /// </summary>
        private void GvTerminal_ValidateRow(object sender, ValidateRowEventArgs e) {
            DataTable dtChanges = _DsMain.Tables[0].GetChanges(DataRowState.Added);
            string[] fields = { "TermNo" };
            if (dtChanges !=null && dtChanges.Rows.Count != dtChanges.DefaultView.ToTable(true, fields).Rows.Count) {
                gvTerminal.AllowAddRow = false;
                e.Valid = false;
                gvTerminal.SetColumnError(gvTerminal.FocusedColumn, LanguageManager.GetLanguage("", "", "终端号不能重复！"));
            } else {
                gvTerminal.AllowAddRow = true;
                DataView dv = new DataView(_DsMain.Tables[0]);
                if (dv.Count != dv.ToTable(true, fields).Rows.Count) {
                    e.Valid = false;
                    gvTerminal.SetColumnError(gvTerminal.FocusedColumn, LanguageManager.GetLanguage("", "", "终端号不能重复！"));
                }
            }
        }
        // 获取机器号
        private void GvTerminal_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e) {
            // The machine list depends on the focused row's customer, so the combo is rebuilt each
            // time the MachineID column is entered while editing.
            if (e.FocusedColumn != null &&
                CurrentEditStatus != Torvoza.Controls.FormBill.EditStatus.Browse
                && gvTerminal.OptionsBehavior.Editable) {
                if (e.FocusedColumn.FieldName == "MachineID") {
                    AddMachineControl(e.FocusedColumn.FieldName);
                }
            }
        }

        /// <summary>
        /// Applies a per-row lock: an enabled terminal becomes fully read-only, and any other row
        /// becomes editable except Abbrev and Enable. If the cursor is already on MachineID, the
        /// combo is rebuilt, because the new row may belong to another customer.
        /// </summary>
        private void GvTerminal_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) {
            if (gvTerminal.RowCount > 0 && CurrentEditStatus != Torvoza.Controls.FormBill.EditStatus.Browse) {
                DataRow dr = gvTerminal.GetFocusedDataRow();
                if (dr != null) {
                    if (ConvertService.ConvertToBool(dr["Enable"])) {
                        // 启用的行所有列不可编辑
                        foreach (GridColumn col in gvTerminal.Columns) {
                            col.OptionsColumn.AllowEdit = false;
                        }
                    } else {
                        // 其他行所有列可以编辑
                        foreach (GridColumn col in gvTerminal.Columns) {
                            col.OptionsColumn.AllowEdit = true;
                        }
                        gvTerminal.Columns["Abbrev"].OptionsColumn.AllowEdit = false;
                        gvTerminal.Columns["Enable"].OptionsColumn.AllowEdit = false;
                        if (gvTerminal.FocusedColumn.FieldName == "MachineID") {
                            AddMachineControl(gvTerminal.FocusedColumn.FieldName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A new combo is built on every call and assigned to the whole column, so all rows show
        /// the focused row's customer list until focus moves. With no customer, the list is empty.
        /// HideTextEditor limits input to picking from the list.
        /// </summary>
        private void AddMachineControl(string FocusedColumnName) {
            if (FocusedColumnName.ToUpper() == "MachineID".ToUpper()) {
                RepositoryItemComboBox ri = new RepositoryItemComboBox();
                ri.Items.Clear();
                // 字段值
                DataRow dr = gvTerminal.GetFocusedDataRow();
                if (dr != null) {
                    string customerId = ConvertService.ConvertToString(dr["Customer_ID"]);
                    if (!string.IsNullOrWhiteSpace(customerId)) {
                        if (!dictCustMachine.ContainsKey(customerId)) {
                            // 绑定机器号
                            DataTable dtMachineId = Torvoza.Fgs.Agent.Generic.GetTableData("CustomerMachine", "MachineID", "AND Customer_ID = '" + customerId.Replace("'", "''") + "'").Tables[0];
                            // 增加空白行
                            DataRow drNull = dtMachineId.NewRow();
                            drNull["MachineID"] = string.Empty;
                            // The blank first entry lets the user clear a chosen machine number.
                            dtMachineId.Rows.InsertAt(drNull, 0);
                            dictCustMachine.Add(customerId, dtMachineId);
                        }
                        if (dictCustMachine.ContainsKey(customerId)) {
                            GenericCommon.InitRepositoryItemComboBox(ri, dictCustMachine[customerId], "");
                        }
                    }
                }
                ri.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
                gvTerminal.Columns["MachineID"].ColumnEdit = ri;
            }
        }

        #region 启用/注销
        private void ToolbarEnable_Click(object sender, ItemClickEventArgs e) {
            SetEnableDisableStatus(true);
        }

        private void ToolbarDisable_Click(object sender, ItemClickEventArgs e) {
            SetEnableDisableStatus(false);
        }

        /// <summary>
        /// Checks run in a fixed order and each failure shows a message and returns before any
        /// network call: focused row, state already set, customer found with a non-blank address,
        /// then the partner row's merchant ID, AppID, private key and public key. The local
        /// dtCustomer here hides the cached field.
        /// </summary>
        private void SetEnableDisableStatus(bool enable) {
            DataRow dr = gvTerminal.GetFocusedDataRow();
            if (dr == null) return;
            // 渠道编号
            string customerId = ConvertService.ConvertToString(dr["Customer_ID"]);
            // 终端号
            string termNo = ConvertService.ConvertToString(dr["TermNo"]);
            // 是否启用
            bool enableStatus = ConvertService.ConvertToBool(dr["Enable"]);
            if (enableStatus == enable) {
                BusinessCommon.ShowMessage("已" + (enable ? "启用" : "注销") + "，请检查", "");
                return;
            }
            DataTable dtCustomer = Torvoza.Com.Agent.Common.SelectTableDataByID("Customer", "Address", "Customer_ID", customerId);
            if (!GenericObject.IsHasRow(dtCustomer)) {
                BusinessCommon.ShowMessage("当前渠道不存在，请检查", "");
                return;
            }
            // 渠道地址
            string address = ConvertService.ConvertToString(dtCustomer.Rows[0]["Address"]);
            if (string.IsNullOrWhiteSpace(address)) {
                BusinessCommon.ShowMessage("渠道地址不能为空，请检查", "");
                return;
            }
            DataTable dt = Torvoza.Com.Agent.Common.SelectTableDataByID("CustomerAllInPayPartner", "", "Customer_ID", customerId);
            if (!GenericObject.IsHasRow(dt)) {
                BusinessCommon.ShowMessage("请设置通联扫码支付相关信息\r\n渠道资料--支付平台--通联扫码支付", "");
                return;
            }
            string mchid = ConvertService.ConvertToString(dt.Rows[0]["CUSID"]);
            if (string.IsNullOrWhiteSpace(mchid)) {
                BusinessCommon.ShowMessage("请设置通联扫码支付商户号", "");
                return;
            }
            string appid = ConvertService.ConvertToString(dt.Rows[0]["AppID"]);
            if (string.IsNullOrWhiteSpace(appid)) {
                BusinessCommon.ShowMessage("请设置通联扫码支付AppID", "");
                return;
            }
            string privateKey = ConvertService.ConvertToString(dt.Rows[0]["PRIKEY"]);
            if (string.IsNullOrWhiteSpace(privateKey)) {
                BusinessCommon.ShowMessage("请设置通联扫码支付RSA私钥", "");
                return;
            }
            string publicKey = ConvertService.ConvertToString(dt.Rows[0]["PUBKEY"]);
            if (string.IsNullOrWhiteSpace(publicKey)) {
                BusinessCommon.ShowMessage("请设置通联扫码支付RSA通联公钥", "");
                return;
            }
            // 密钥 加密/解密
            EncryptNew enc = new EncryptNew();
            enc.SetKEY = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            enc.SetVI = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
            var parameter = new {
                appId = appid,
                appAuthToken = "",
                orgId = mchid,
                rsaPrivateKey = enc.Encode(privateKey),
                rsaPublicKey = enc.Encode(publicKey),
                termId = termNo,
                // 终端类型  11--扫码
                termType = "11",
                // 终端状态 00--启用；02--注销
                termStatus = enable ? "00" : "02",
                // 外部终端状态 00--启用；01--注销
                outTermStatus = enable ? "00" : "01",
                // 商户地址
                orgAddress = address
            };
            // Posts the parameters as UTF-8 JSON with an Authorization header and waits for the
            // raw response text.
            string responseJson = HttpWebResponseUtility.PostResponse(AllInPayApiUrl + "api/allinpay/AddTerm",
                                                                       JsonConvert.SerializeObject(parameter),
                                                                       Encoding.UTF8,
                                                                       "application/json",
                                                                       100,
                                                                       new Dictionary<string, string>() { { "Authorization", "<AUTHORIZATION_TOKEN>" } });
            JObject jResult = JsonConvert.DeserializeObject(responseJson) as JObject;
            // A "Code" of "0" means success; any other code leaves the row and the database
            // untouched and shows the response's "Message".
            if (ConvertService.ConvertToString(jResult["Code"]) == "0") {
                Torvoza.Fgs.Agent.AllInPayTerminalManager.SetEnableDisableStatus(customerId, termNo, enable);
                // 更新状态后使用
                dr["Enable"] = enable;
                // 将状态修改行接受更改
                _DsMain.AcceptChanges();
                // 操作日志
                BusinessCommon.RecordOperateLogData(0
                                                    , "Torvoza.Eip.AllInPayTerminalManager.dll"
                                                    , "通联扫码支付终端信息配置"
                                                    , enable ? "启用" : "注销"
                                                    , termNo
                                                    , "");
                BusinessCommon.ShowMessage((enable ? "启用" : "注销") + "成功！", "");
            } else {
                BusinessCommon.ShowMessage((enable ? "启用" : "注销") + "失败；" + ConvertService.ConvertToString(jResult["Message"]), "");
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer container before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid fills the single column of a table layout, and its row, column, validation and
        /// delete events are wired here. popupMenuContext and imageList1 are inherited from
        /// FormBill, and the image key "CheckBox" is the one the enable button's glyph reads.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AllInPayTerminalManagerForm));
            this.dgTerminal = new Torvoza.Controls.DevGridControl();
            this.gvTerminal = new Torvoza.Controls.DevGridView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.barManager1 = new DevExpress.XtraBars.BarManager();
            this.barDockControl1 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl2 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl3 = new DevExpress.XtraBars.BarDockControl();
            this.barDockControl4 = new DevExpress.XtraBars.BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgTerminal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTerminal)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.Images.SetKeyName(0, "First");
            this.imageList1.Images.SetKeyName(1, "Previous");
            this.imageList1.Images.SetKeyName(2, "Next");
            this.imageList1.Images.SetKeyName(3, "Last");
            this.imageList1.Images.SetKeyName(4, "New");
            this.imageList1.Images.SetKeyName(5, "Modify");
            this.imageList1.Images.SetKeyName(6, "Delete");
            this.imageList1.Images.SetKeyName(7, "Save");
            this.imageList1.Images.SetKeyName(8, "Cancel");
            this.imageList1.Images.SetKeyName(9, "Find");
            this.imageList1.Images.SetKeyName(10, "Print");
            this.imageList1.Images.SetKeyName(11, "Post");
            this.imageList1.Images.SetKeyName(12, "Exit");
            this.imageList1.Images.SetKeyName(13, "GoodsSize");
            this.imageList1.Images.SetKeyName(14, "Info");
            this.imageList1.Images.SetKeyName(15, "Barcode");
            this.imageList1.Images.SetKeyName(16, "Copy");
            this.imageList1.Images.SetKeyName(17, "Export");
            this.imageList1.Images.SetKeyName(18, "Import");
            this.imageList1.Images.SetKeyName(19, "AssignSize");
            this.imageList1.Images.SetKeyName(20, "Disabled");
            this.imageList1.Images.SetKeyName(21, "Charge");
            this.imageList1.Images.SetKeyName(22, "CheckBox");
            // 
            // dgTerminal
            // 
            this.dgTerminal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgTerminal.Location = new System.Drawing.Point(3, 3);
            this.dgTerminal.MainView = this.gvTerminal;
            this.dgTerminal.Name = "dgTerminal";
            this.dgTerminal.Size = new System.Drawing.Size(626, 389);
            this.dgTerminal.TabIndex = 4;
            this.dgTerminal.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvTerminal});
            // 
            // gvTerminal
            // 
            this.gvTerminal.AllowAddRow = true;
            this.gvTerminal.AllowDeleteRow = true;
            this.gvTerminal.AllowSetEditColumnColor = true;
            this.gvTerminal.DisplayZeros = false;
            this.gvTerminal.GridControl = this.dgTerminal;
            this.gvTerminal.Name = "gvTerminal";
            this.gvTerminal.OptionsView.ColumnAutoWidth = false;
            this.gvTerminal.OptionsView.ShowFooter = true;
            this.gvTerminal.OptionsView.ShowGroupPanel = false;
            this.gvTerminal.ShowDeleteMessage = true;
            this.gvTerminal.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.GvTerminal_InitNewRow);
            this.gvTerminal.BeforeDeleteRow += new Torvoza.Controls.DevGridView.OnBeforeDeleteRowEventHander(this.GvTerminal_BeforeDeleteRow);
            this.gvTerminal.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.GvTerminal_FocusedRowChanged);
            this.gvTerminal.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(this.GvTerminal_FocusedColumnChanged);
            this.gvTerminal.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.GvTerminal_ValidateRow);
            this.gvTerminal.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.GvTerminal_ValidatingEditor);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.dgTerminal, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 31);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(632, 395);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControl1);
            this.barManager1.DockControls.Add(this.barDockControl2);
            this.barManager1.DockControls.Add(this.barDockControl3);
            this.barManager1.DockControls.Add(this.barDockControl4);
            this.barManager1.Form = this;
            // 
            // barDockControl1
            // 
            this.barDockControl1.CausesValidation = false;
            this.barDockControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControl1.Location = new System.Drawing.Point(0, 0);
            this.barDockControl1.Size = new System.Drawing.Size(632, 0);
            // 
            // barDockControl2
            // 
            this.barDockControl2.CausesValidation = false;
            this.barDockControl2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControl2.Location = new System.Drawing.Point(0, 453);
            this.barDockControl2.Size = new System.Drawing.Size(632, 0);
            // 
            // barDockControl3
            // 
            this.barDockControl3.CausesValidation = false;
            this.barDockControl3.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControl3.Location = new System.Drawing.Point(0, 0);
            this.barDockControl3.Size = new System.Drawing.Size(0, 453);
            // 
            // barDockControl4
            // 
            this.barDockControl4.CausesValidation = false;
            this.barDockControl4.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControl4.Location = new System.Drawing.Point(632, 0);
            this.barDockControl4.Size = new System.Drawing.Size(0, 453);
            // 
            // AllInPayTerminalManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.barDockControl3);
            this.Controls.Add(this.barDockControl4);
            this.Controls.Add(this.barDockControl2);
            this.Controls.Add(this.barDockControl1);
            this.Name = "AllInPayTerminalManagerForm";
            this.Text = "通联扫码支付终端信息配置";
            this.Controls.SetChildIndex(this.barDockControl1, 0);
            this.Controls.SetChildIndex(this.barDockControl2, 0);
            this.Controls.SetChildIndex(this.barDockControl4, 0);
            this.Controls.SetChildIndex(this.barDockControl3, 0);
            this.Controls.SetChildIndex(this.tableLayoutPanel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuContext)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgTerminal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvTerminal)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
