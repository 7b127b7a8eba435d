// Stand-in for the company's payment service, a server this project lacks, which registers terminals with
// the payment provider: a small HttpListener server. POST {prefix}api/allinpay/AddTerm checks the JSON that
// the module sends and keeps each terminal's state (00 enabled, 02 cancelled) by orgId and termId.
// Start: mono stubs/PayService/bin/Debug/net48/PayService.exe http://127.0.0.1:8090/PayService/
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PayService {
    public static class Server {
        /// <summary>终端状态，键为 orgId/termId</summary>
        public static readonly Dictionary<string, string> Terminals = new Dictionary<string, string>();

        static void Main(string[] args) {
            Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8090/PayService/").Join();
        }

        public static Thread Start(string prefix) {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            string path = new Uri(prefix).AbsolutePath + "api/allinpay/AddTerm";
            Thread thread = new Thread(() => {
                while (true) {
                    HttpListenerContext context = listener.GetContext();
                    string answer = Reply("404", "未知请求：" + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
                    if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == path) {
                        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
                            answer = AddTerm(reader.ReadToEnd());
                        }
                    }
                    byte[] data = Encoding.UTF8.GetBytes(answer);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(data, 0, data.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true };
            thread.Start();
            return thread;
        }

        static string AddTerm(string json) {
            JObject term;
            try {
                term = JObject.Parse(json);
            } catch (JsonException e) {
                return Reply("1", "请求不是有效的 JSON：" + e.Message);
            }
            foreach (string name in new[] { "appId", "orgId", "rsaPrivateKey", "rsaPublicKey", "termId", "termType", "termStatus", "outTermStatus", "orgAddress" }) {
                if (string.IsNullOrWhiteSpace((string)term[name])) return Reply("2", name + " 不能为空");
            }
            string termId = (string)term["termId"], status = (string)term["termStatus"], outStatus = (string)term["outTermStatus"];
            if (!Regex.IsMatch(termId, @"^\d{8}$")) return Reply("3", "termId 必须是8位数字：" + termId);
            if (!(status == "00" && outStatus == "00" || status == "02" && outStatus == "01")) {
                return Reply("4", "termStatus " + status + " 与 outTermStatus " + outStatus + " 不符");
            }
            string key = term["orgId"] + "/" + termId;
            lock (Terminals) Terminals[key] = status;
            Console.WriteLine(key + " " + status);
            return Reply("0", "终端 " + key + (status == "00" ? " 已启用" : " 已注销"));
        }

        static string Reply(string code, string message) {
            return JsonConvert.SerializeObject(new { Code = code, Message = message });
        }
    }
}
