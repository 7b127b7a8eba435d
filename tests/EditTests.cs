/*
 * Covers edit mode of the terminal grid: which cells accept an editor, the row added by Down on
 * the last row, and three ways to set a channel or machine. Grid cells are indexed column first,
 * with column 0 the channel, 1 the abbreviation, 2 the machine, 3 the terminal number and 4 the
 * enabled flag. Rows start with the seeded terminals 10000001, 10000002 and 20000001.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class EditTests {
    [Fact]
    public void Edit_opens_the_grid_except_abbrev_enable_and_enabled_rows() {
        using (var ui = new Ui()) {
            // Before 编辑 is pressed the form is in browse mode, so no cell opens an editor.
            Assert.False(ui.Grid.BeginEdit(true));
            ui.Button("编辑").PerformClick();
            // Row 0 is 10000001, the only terminal seeded as enabled, so even its channel cell
            // refuses an editor.
            Assert.False(ui.Type(0, 0, "C002"));
            // The abbreviation column is locked whatever the row.
            Assert.False(ui.Type(1, 1, "x"));
            // The enabled flag cannot be typed in either, even on the not-enabled row 1.
            Assert.False(ui.Type(4, 1, "True"));
            Assert.True(ui.Type(2, 1, "M01"));
        }
        // With every terminal deleted, entering edit mode still leaves the view with one row.
        using (var ui = new Ui("DELETE FROM AllInPayTerminalInfo;")) {
            ui.Button("编辑").PerformClick();
            Assert.Equal(1, ui.View.RowCount);
        }
    }

    [Fact]
    public void Down_on_the_last_row_adds_a_terminal_not_enabled_focused_on_channel() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            // Column 3 of row 2 is the terminal number of 20000001, the last row.
            ui.Grid.CurrentCell = ui.Grid[3, 2];
            ui.Key(Keys.Down);
            Assert.Equal(3, ui.Grid.CurrentCell.RowIndex);
            Assert.Equal("Customer_ID", ui.View.FocusedColumn.FieldName);
            // The added row starts with its enabled flag false.
            Assert.Equal("False", ui.Cell(4, 3));
        }
    }

    [Fact]
    public void Channel_button_picks_from_the_filtered_channel_list() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Grid.CurrentCell = ui.Grid[0, 1];
            int shown = 0;
            // F4 on a channel cell opens a modal picker, and the dialog callback runs while that
            // picker blocks.
            ui.Modal(() => ui.Key(Keys.F4), dialog => {
                var filter = dialog.Controls.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<TextBox>()).First();
                // Of U001's channels C001 and C002, filtering by 2 is expected to leave only C002.
                filter.Text = "2";
                var list = dialog.Controls.OfType<DataGridView>().First();
                shown = list.Rows.Count;
                list.CurrentCell = list[0, 0];
                // Enter on the list takes its current row, so both the channel and its
                // abbreviation land in row 1.
                ui.Key(Keys.Enter, list);
            });
            Assert.Equal(1, shown);
            Assert.Equal("C002", ui.Cell(0, 1));
            Assert.Equal("二店", ui.Cell(1, 1));
        }
    }

    [Fact]
    public void Typed_channel_takes_the_list_spelling_and_abbrev() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            // The lower-case code with a trailing space is still found, and the cell is rewritten
            // as C002.
            Assert.True(ui.Type(0, 1, "c002 "));
            Assert.Equal("C002", ui.Cell(0, 1));
            Assert.Equal("二店", ui.Cell(1, 1));
        }
    }

    [Fact]
    public void Machine_column_offers_the_channel_machines_with_a_blank_first() {
        using (var ui = new Ui()) {
            ui.Button("编辑").PerformClick();
            ui.Grid.CurrentCell = ui.Grid[2, 1];
            ui.Grid.BeginEdit(true);
            // Row 1 belongs to C001, whose seeded machines are M01 and M02, so index 2 picks M02.
            Assert.Equal(new object[] { "", "M01", "M02" }, ((ComboBox)ui.Grid.EditingControl).Items.Cast<object>());
            ((ComboBox)ui.Grid.EditingControl).SelectedIndex = 2;
            ui.Grid.EndEdit();
            Assert.Equal("M02", ui.Cell(2, 1));
        }
    }
}
