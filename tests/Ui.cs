/*
 * Builds a fresh SQLite test.db from schema.sql, the seed and optional extra SQL, then opens the
 * form as user U001. Its private grid and toolbar are reached by reflection, so tests can click,
 * type and press keys. Key calls OnKeyDown directly instead of sending keyboard input. Modal
 * answers dialogs from a timer while the blocking action runs. All tests share the one database
 * file, the static user ID and Application.OpenForms, which is why the assembly turns off parallel
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using Mono.Data.Sqlite;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Opens the form as the example host does, on a database made from the shipped schema, and acts as a user.</summary>
public class Ui : IDisposable {
    /// <summary>
    /// The seed also stores this URL as AllInPayApiUrl, and EnableTests starts the stub on it, so
    /// the form's requests reach that stub.
    /// </summary>
    public const string PayServiceUrl = "http://127.0.0.1:18090/PayService/";
    /// <summary>
    /// Tests rely on this data: U001 owns only C001 and C002, only 10000001 is enabled, C002's
    /// address is blank, and only C001 has machines and payment settings.
    /// </summary>
    public const string Seed = @"
INSERT INTO Customer VALUES ('C001','一店','第一门店','上海路1号'),('C002','二店','第二门店',''),('C003','三店','第三门店','北京路3号');
INSERT INTO UserCustomer VALUES ('U001','C001'),('U001','C002'),('U002','C003');
INSERT INTO CustomerMachine VALUES ('C001','M01'),('C001','M02');
INSERT INTO CustomerAllInPayPartner VALUES ('C001','56058104','00000051','PRI','PUB');
INSERT INTO SysOption VALUES ('AllInPayApiUrl','" + PayServiceUrl + @"');
INSERT INTO AllInPayTerminalInfo VALUES ('10000001','C001','M01',1),('10000002','C001','',0),('20000001','C002','',0),('30000001','C003','M9',0);";
    public AllInPayTerminalManagerForm Form;
    public readonly List<string> Messages = new List<string>();

    public Ui(string sql = "") {
        // File.Delete does not throw for a missing file, and each Ui starts from an empty
        // database.
        File.Delete("test.db");
        // The extra SQL runs after the seed, so it can add to or delete seeded rows.
        Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")) + Seed + sql);
        Open();
    }

    /// <summary>
    /// Each call opens its own connection and returns the filled table, which is empty for
    /// statements that return no rows.
    /// </summary>
    public static DataTable Sql(string sql) {
        using (var cn = new SqliteConnection("Data Source=test.db")) {
            cn.Open();
            var dt = new DataTable();
            new SqliteDataAdapter(sql, cn).Fill(dt);
            return dt;
        }
    }

    public void Open() {
        // Open may be called again to reload from test.db, and the earlier form is disposed first.
        Form?.Dispose();
        // The user ID is set before the form is built, because the rows the form loads and the
        // UserNo in OperateLog both come out as U001.
        GlobalObject.UserID = "U001";
        Form = new AllInPayTerminalManagerForm();
        Form.Show();
        // DoEvents processes the messages queued by Show before the test acts on the form.
        Application.DoEvents();
    }

    /// <summary>
    /// If the private field is not found, GetField returns null and the call throws.
    /// </summary>
    public T Field<T>(string name) => (T)typeof(AllInPayTerminalManagerForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
    public DevGridControl Grid => Field<DevGridControl>("dgTerminal");
    public DevGridView View => Field<DevGridView>("gvTerminal");
    public DataTable Table => (DataTable)Grid.DataSource;
    /// <summary>
    /// The caption is matched by prefix, and the first matching item wins. First throws when no
    /// caption starts with the text.
    /// </summary>
    public BarItem Button(string caption) => ((Bar)typeof(FormBill).GetField("barNavigation", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form))
        .Items.OfType<BarItem>().First(i => i.Caption.StartsWith(caption));

    /// <summary>Types text into the cell as a user would and leaves the editor; false when the editor refuses it.</summary>
    public bool Type(int column, int row, string text) {
        Grid.CurrentCell = Grid[column, row];
        if (!Grid.BeginEdit(true)) return false;
        Grid.EditingControl.Text = text;
        // When EndEdit refuses, the editor stays open, so callers retype or call CancelEdit.
        return Grid.EndEdit();
    }

    /// <summary>
    /// Invoking the protected OnKeyDown through reflection still reaches overrides in the grid and
    /// raises its KeyDown handlers. It does not go through the command-key processing of a real key
    /// press.
    /// </summary>
    public void Key(Keys key, Control control = null) => typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control ?? Grid, new object[] { new KeyEventArgs(key) });

    /// <summary>
    /// A null Value throws here.
    /// </summary>
    public string Cell(int column, int row) => Grid[column, row].Value.ToString();

    /// <summary>Runs the action; each modal window it opens goes to answer, a message box is recorded and answered with its first button.</summary>
    public void Modal(Action action, Action<Form> answer = null) {
        // A Windows Forms timer ticks on the UI thread. Because a modal dialog runs its own
        // message loop, the tick fires while the action is blocked.
        var timer = new Timer() { Interval = 50 };
        timer.Tick += (s, e) => {
            // The list is copied first, because clicking a button can close a form and change
            // Application.OpenForms.
            foreach (Form m in Application.OpenForms.Cast<Form>().Where(f => f != Form && f.Visible).ToList()) {
                var text = m.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                // Forms without a msgbox_text field go to answer, so answer can be left null only
                // when the action opens nothing but message boxes.
                if (text == null) { answer(m); continue; }
                Messages.Add((string)text.GetValue(m));
                m.Controls.OfType<Button>().First().PerformClick();
            }
        };
        timer.Start();
        // Stopping the timer in finally keeps it from answering dialogs opened after the action,
        // even when the action throws.
        try { action(); } finally { timer.Stop(); }
    }

    public void Dispose() => Form.Dispose();
}
