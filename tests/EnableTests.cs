/*
 * Starts the stub payment service and checks that enabling or cancelling a terminal updates the
 * grid row, test.db, the operate log and the stub's stored state. It also checks that enabling
 * stops with the right message at each failed check on state, address, payment settings and
 * channel.
 */
using Xunit;

public class EnableTests {
    /// <summary>
    /// A static constructor runs once per test class, so port 18090 is bound only once for both
    /// tests. The listener thread is a background thread and does not keep the test run alive.
    /// </summary>
    static EnableTests() {
        PayService.Server.Start(Ui.PayServiceUrl);
    }

    /// <summary>
    /// Clicking inside Modal records the message box the action shows in Messages and dismisses it
    /// with its first button.
    /// </summary>
    static void Press(Ui ui, int row, string button) {
        ui.Grid.CurrentCell = ui.Grid[0, row];
        ui.Modal(() => ui.Button(button).PerformClick());
    }

    [Theory]
    [InlineData(1, "启用", "10000002", true, "00")]
    [InlineData(0, "注销", "10000001", false, "02")]
    public void Enable_and_cancel_go_through_the_payment_service(int row, string button, string termNo, bool enable, string state) {
        using (var ui = new Ui()) {
            Press(ui, row, button);
            Assert.Equal(new[] { button + "成功！" }, ui.Messages);
            Assert.Equal(enable, ui.Table.Rows[row]["Enable"]);
            Assert.Equal(enable, Ui.Sql("SELECT Enable FROM AllInPayTerminalInfo WHERE TermNo = '" + termNo + "'").Rows[0][0]);
            Assert.Equal("U001 " + button + " " + termNo, Ui.Sql("SELECT UserNo || ' ' || Action || ' ' || KeyValue FROM OperateLog").Rows[0][0]);
            // 56058104 is the value seeded for C001's payment settings, which reaches the stub as
            // orgId.
            Assert.Equal(state, PayService.Server.Terminals["56058104/" + termNo]);
        }
    }

    [Fact]
    public void Enable_stops_on_state_configuration_or_a_refusing_service() {
        // Adds a C001 terminal numbered 123 that is not enabled, so the stub's eight-digit check
        // can be reached.
        using (var ui = new Ui("INSERT INTO AllInPayTerminalInfo VALUES ('123','C001','',0);")) {
            Press(ui, 0, "启用");
            // By the messages expected below, row 3 is 20000001 of C002, whose seeded address is
            // blank, and row 2 is terminal 123, which the stub refuses.
            Press(ui, 3, "启用");
            Press(ui, 2, "启用");
            // Each blanked field stays blank, so each message names the last field cleared. That
            // means the form checks them in the reverse order: merchant number, AppID, private
            // key, then public key.
            foreach (var sql in new[] { "PUBKEY = ''", "PRIKEY = ''", "AppID = ''", "CUSID = ''" }) {
                Ui.Sql("UPDATE CustomerAllInPayPartner SET " + sql);
                Press(ui, 1, "启用");
            }
            Ui.Sql("DELETE FROM CustomerAllInPayPartner");
            Press(ui, 1, "启用");
            Ui.Sql("DELETE FROM Customer WHERE Customer_ID = 'C001'");
            Press(ui, 1, "启用");
            Assert.Equal(new[] { "已启用，请检查", "渠道地址不能为空，请检查", "启用失败；termId 必须是8位数字：123",
                "请设置通联扫码支付RSA通联公钥", "请设置通联扫码支付RSA私钥", "请设置通联扫码支付AppID", "请设置通联扫码支付商户号",
                "请设置通联扫码支付相关信息\r\n渠道资料--支付平台--通联扫码支付", "当前渠道不存在，请检查" }, ui.Messages);
            // Only the seeded 10000001 is enabled, so none of the refused presses wrote a change.
            Assert.Equal(1, Ui.Sql("SELECT * FROM AllInPayTerminalInfo WHERE Enable").Rows.Count);
        }
    }
}
