/*
 * Checks cell and row validation while typing, the Delete key, and the save and cancel buttons in
 * edit mode. Results are read back from the grid, its DataTable and test.db. Rows 0 to 2 are
 * U001's seeded terminals, and Down on the last row adds row 3.
 */
using System.Linq;
using Torvoza.Controls;
using System.Windows.Forms;
using Xunit;

public class SaveTests {
    [Fact]
    public void Grid_refuses_unknown_channel_bad_and_repeated_terminal_numbers() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            // C009 is not a seeded channel, so EndEdit refuses it and the error stays on the cell.
            Assert.False(ui.Type(0, 1, "C009"));
            Assert.Equal("该渠道编号不存在", ui.Grid[0, 1].ErrorText);
            ui.Grid.CancelEdit();
            Assert.False(ui.Type(3, 1, "1234567a"));
            Assert.Equal("终端号必须是8位数字", ui.Grid[3, 1].ErrorText);
            // After a refused EndEdit the editor stays open, so its text is replaced. The cell
            // check passes this well-formed number even though row 2 already uses it.
            ui.Grid.EditingControl.Text = "20000001";
            Assert.True(ui.Grid.EndEdit());
            // Repeats are caught only when leaving the row, so the move to row 2 is refused and
            // row 1 stays current with the error.
            ui.Grid.CurrentCell = ui.Grid[0, 2];
            Assert.Equal(1, ui.Grid.CurrentCell.RowIndex);
            Assert.Equal("终端号不能重复！", ui.Grid[3, 1].ErrorText);
        }
    }

    [Fact]
    public void Delete_key_removes_a_terminal_but_keeps_an_enabled_one() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Grid.CurrentCell = ui.Grid[0, 1];
            // Row 1 is 10000002, which is not enabled. The confirmation is answered with its first
            // button, and the row is removed.
            ui.Modal(() => ui.Key(Keys.Delete));
            ui.Grid.CurrentCell = ui.Grid[0, 0];
            // Row 0 is the enabled 10000001, which the form refuses to delete.
            ui.Modal(() => ui.Key(Keys.Delete));
            Assert.Equal(new[] { "确定要删除当前行吗？", "该终端信息已被启用，不能删除！" }, ui.Messages);
            // DataTable.Select() with no arguments returns current rows only, so the deleted row
            // is left out.
            Assert.Equal(new[] { "10000001", "20000001" }, ui.Table.Select().Select(r => r["TermNo"]));
        }
    }

    [Fact]
    public void Save_writes_the_added_terminals_and_an_operate_log() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Grid.CurrentCell = ui.Grid[0, 2];
            // Pressing Down on the last row adds row 3.
            ui.Key(Keys.Down);
            ui.Type(0, 3, "C001");
            ui.Type(2, 3, "M02");
            ui.Type(3, 3, "10000005");
            ui.Key(Keys.Down);
            // The extra Down presses move past the filled row, and the check further down shows
            // that no empty row gets stored.
            ui.Key(Keys.Down);
            ui.Button("保存").PerformClick();
            Assert.Equal(FormBill.EditStatus.Browse, ui.Form.CurrentEditStatus);
            // Reopening the form reloads from test.db, so the check reads what was saved rather
            // than the edited table.
            ui.Open();
            // The new terminal comes back as row 2, ahead of C002's 20000001, with abbreviation 一店
            // taken from C001 and its enabled flag false.
            Assert.Equal("C001,一店,M02,10000005,False", string.Join(",", ui.Table.Rows[2].ItemArray));
            // There are four rows: the three seeded ones U001 sees plus the new one.
            Assert.Equal(4, ui.Table.Rows.Count);
            Assert.Equal("U001 保存", Ui.Sql("SELECT UserNo || ' ' || Action FROM OperateLog").Rows[0][0]);
        }
    }

    [Fact]
    public void Save_check_stops_on_blank_channel_blank_or_repeated_terminal() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Grid.CurrentCell = ui.Grid[0, 2];
            ui.Key(Keys.Down);
            ui.Type(3, 3, "10000005");
            // The new row has a terminal number but no channel.
            ui.Modal(() => ui.Button("保存").PerformClick());
            ui.Type(0, 3, "C001");
            ui.Type(3, 3, "");
            ui.Modal(() => ui.Button("保存").PerformClick());
            ui.Type(3, 3, "20000001");
            ui.Modal(() => ui.Button("保存").PerformClick());
            Assert.Equal(new[] { "渠道不能为空，请检查！", "终端号不能为空，请检查！", "终端号不能重复，请检查！" }, ui.Messages);
            // Four rows is the seeded count, including C003's hidden 30000001, so none of the
            // refused saves wrote anything.
            Assert.Equal(4, Ui.Sql("SELECT * FROM AllInPayTerminalInfo").Rows.Count);
        }
    }

    [Fact]
    public void Cancel_undoes_every_change_since_the_last_save() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Type(0, 1, "C002");
            // Down moves the current row off row 1, so the typed channel is committed before the
            // cancel.
            ui.Key(Keys.Down);
            ui.Button("取消").PerformClick();
            // The channel typed into row 1 is rolled back, and the save button is disabled again
            // as in browse mode.
            Assert.Equal(3, ui.Table.Rows.Count);
            Assert.Equal("C001", ui.Cell(0, 1));
            Assert.False(ui.Button("保存").Enabled);
        }
    }
}
