/*
 * Sample host entry point: stores the first command-line argument as the logged-in user, then runs
 * the terminal configuration form until it closes. With no argument, args[0] throws before any
 * form opens.
 */
using System;
using System.Windows.Forms;
using Torvoza.Core;
using Torvoza.Eip;

namespace AllInPayHost {
    /// <summary>
    /// 示例宿主（代替 ERP 主程序）：参数为登录用户，打开通联扫码支付终端信息配置
    /// </summary>
    static class Program {
        [STAThread]
        static void Main(string[] args) {
            GlobalObject.UserID = args[0];
            Application.Run(new AllInPayTerminalManagerForm());
        }
    }
}
