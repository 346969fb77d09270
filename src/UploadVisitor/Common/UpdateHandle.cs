/*
 * Two update tasks: an asynchronous file download described by SynFileInfo, and a version check
 * that races three servers. GetUpdateJson queues one thread-pool request per origin, keeps the
 * first non-empty reply under a lock and polls for up to ten seconds. checkVersionNeedUpdate reads
 * the "needUpdate" flag from that reply, so an unanswered check counts as no update.
 */
using Newtonsoft.Json.Linq;
using UploadVisitor.Utils;
using System;
using System.Threading;
using System.Net;
using UploadVisitor.Model;

namespace UploadVisitor.Common
{
    //更新文件信息
    public class SynFileInfo
    {
        //文件ID
        public string DocID { get; set; }

        //文件名
        public string DocName { get; set; }

        //文件大小
        public long FileSize { get; set; }

        //同步速度
        public string SynSpeed { get; set; }

        //同步进度
        public string SynProgress { get; set; }

        //下载路径
        public string DownPath { get; set; }

        //保存路径
        public string SavePath { get; set; }

        /// <summary>
        /// Caller-supplied handlers that StartAsyncDownLoad attaches to the WebClient.
        /// </summary>
        public string ZipDir { get; set; }

        //事件
        public DownloadProgressChangedEventHandler DownloadProgressChanged { set; get; }
        public System.ComponentModel.AsyncCompletedEventHandler DownloadFileCompleted { set; get; }
    }


    class UpdateHandle
    {
        /// <summary>
        /// SynFileInfo is passed as the user state, so both handlers can get it back from
        /// e.UserState. The client is disposed from its own completion event, after the caller's
        /// completion handler, because the method returns before the download ends.
        /// </summary>
        public static void StartAsyncDownLoad(SynFileInfo m_SynFileInfo)
        {
            //建立WebClient连线
            WebClient m_webClient = new WebClient();
            //设定DowloadProcess Event
            m_webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(m_SynFileInfo.DownloadProgressChanged);
            //设定DownloadFile Complete Event
            m_webClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(m_SynFileInfo.DownloadFileCompleted);
            m_webClient.DownloadFileCompleted += (sender, e) => m_webClient.Dispose();
            //开始非同步下载
            m_webClient.DownloadFileAsync(new Uri(m_SynFileInfo.DownPath), m_SynFileInfo.SavePath, m_SynFileInfo);
        }

        public const string UpdateUrl = "http://www.update.example/";
        /// <summary>
        /// Guards result and isResultOk, which are shared by the worker callbacks and the polling
        /// loop.
        /// </summary>
        private static object locker = new object();
        public static string GetUpdateJson()
        {
            string[] origins = new string[] { UpdateUrl,"http://clientversion.mirror-one.example/","http://clientversion.mirror-two.example/" };
            string result = "";
            bool isResultOk = false;
            for (int i=0;i<origins.Length;i++)
            {
                // The index is passed as state, not captured, because the for-loop variable is
                // shared by every iteration and could already be 3 when a callback runs.
                ThreadPool.QueueUserWorkItem(new WaitCallback((idx) => {
                    if (!int.TryParse(idx.ToString(), out int order)) return;
                    string url = origins[order] + $"application/checkTBKCLientVersion?version={Program.Version}&type=3&name={Constant.title}";
                    string re = "";
                    try
                    {
                        re = HttpUtils.HttpGet(url, 15000);
                    }
                    catch (Exception) { }

                    // Exceptions and empty replies both end here, so a failed origin never claims
                    // the result.
                    if (string.IsNullOrEmpty(re)) return;
                    lock (locker)
                    {
                        // Only the first successful origin writes result. Later replies are
                        // dropped.
                        if (isResultOk) return;
                        result = re;
                        isResultOk = true;
                    }
                }), i);
            }
            // Polls 20 times at 500 ms, which is at most about 10 seconds. A request still waiting
            // for its 15-second timeout can arrive too late, and "" is then returned.
            for(int i = 0; i < 20; i++)
            {
                Thread.Sleep(500);
                lock (locker)
                {
                    if (isResultOk) break;
                }
            }
            return result;
        }

        /// <summary>
        /// An empty response gives false. Invalid JSON makes JObject.Parse throw. A missing
        /// "needUpdate" key converts from null to false.
        /// </summary>
        public static bool checkVersionNeedUpdate()
        {
            string response = GetUpdateJson();
            Console.WriteLine("update: " + response);
            if (string.IsNullOrEmpty(response)) return false;
            var responseObj = JObject.Parse(response);
            return Convert.ToBoolean(responseObj["needUpdate"]);
        }
     }
}
