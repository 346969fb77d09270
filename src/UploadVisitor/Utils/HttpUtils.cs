/*
 * Blocking HTTP helpers that return the response body as text. A null encoding means UTF-8, both
 * for the posted body and for decoding the reply.
 */
using System.IO;
using System.Net;
using System.Text;

namespace UploadVisitor.Utils
{
    class HttpUtils
    {
        /// <summary>
        /// timeout is in milliseconds, so the default of 15000 is 15 seconds.
        /// </summary>
        public static string HttpGetText(string url, Encoding encoding = null, int timeout = 15000)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = timeout;
            return ReadText(request, encoding);
        }

        public static string HttpGet(string url, int timeout = 15000)
        {
            return HttpGetText(url, null, timeout);
        }

        /// <summary>
        /// 以表单提交 data；lastPost 为 true 时提交后关闭连接
        /// </summary>
        public static string PostWebRequest(string url, string data, Encoding encoding = null, bool lastPost = false)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // Turning keep-alive off closes the connection after this request.
            request.KeepAlive = !lastPost;
            byte[] body = (encoding ?? Encoding.UTF8).GetBytes(data);
            // The length must be set before the request stream is written.
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(body, 0, body.Length);
            }
            return ReadText(request, encoding);
        }

        private static string ReadText(HttpWebRequest request, Encoding encoding)
        {
            // GetResponse throws WebException for error statuses and failed connections, so
            // callers get no text in those cases.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
