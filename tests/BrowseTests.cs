/*
 * Checks that user U001 sees only the terminals of the channels linked to them, under five
 * captioned columns, and that the exit button disposes the form.
 */
using System.Linq;
using Xunit;

public class BrowseTests {
    [Fact]
    public void User_sees_the_terminals_of_their_customers_only() {
        using (var ui = new Ui()) {
            var rows = ui.Table.Rows.Cast<System.Data.DataRow>().Select(r => r["TermNo"] + ":" + r["Abbrev"]).ToArray();
            // 30000001 belongs to C003, which is linked only to U002, so it must not appear.
            Assert.Equal(new[] { "10000001:一店", "10000002:一店", "20000001:二店" }, rows);
            Assert.Equal(new[] { "渠道编号", "渠道简称", "机器号", "终端号", "启用" }, ui.View.Columns.Select(c => c.Caption));
            ui.Button("退出").PerformClick();
            Assert.True(ui.Form.IsDisposed);
        }
    }
}
