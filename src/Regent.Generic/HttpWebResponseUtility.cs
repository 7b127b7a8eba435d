/*
 * Sends one synchronous HTTP POST. The body is encoded with the given encoding and written to the
 * request stream, and the whole response is read back as text with that same encoding.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Regent.Generic {
    public static class HttpWebResponseUtility {
        /// <summary>
        /// POST 请求，返回响应文本；timeout 单位为秒
        /// </summary>
        public static string PostResponse(string url, string body, Encoding encoding, string contentType, int timeout, Dictionary<string, string> headers) {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = contentType;
            // Converts seconds to milliseconds, so 30 gives 30000. GetResponse below throws
            // WebException on a timeout or an error status, so no response text is returned in
            // those cases.
            request.Timeout = timeout * 1000;
            // headers must not be null. Restricted headers such as Content-Type cannot be set
            // through this collection, which is why the content type has its own argument.
            foreach (KeyValuePair<string, string> header in headers) {
                request.Headers[header.Key] = header.Value;
            }
            byte[] data = encoding.GetBytes(body);
            using (Stream stream = request.GetRequestStream()) {
                stream.Write(data, 0, data.Length);
            }
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding)) {
                return reader.ReadToEnd();
            }
        }
    }
}
