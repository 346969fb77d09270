/*
 * Integration tests that drive the task clients against the StandIns helper through a headless
 * browser. StandIns queues task JSON at a fetch path and records what each client posts to a
 * finish path. They check ranks, failures and punish times, and they run the TxmClient loop on its
 * own thread to check its logging and pauses.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UploadVisitor.clienttask;
using Xunit;

namespace UploadVisitor.Tests
{
    public class ClientTaskTests
    {
        /// <summary>
        /// Host used by the Jalvidor client, which does not use StandIns.TaskHost.
        /// </summary>
        const string Tasks = "http://tasks.example/";

        /// <summary>
        /// Queues tasks for the client at host, lets it fetch and run them all, and returns what it reported.
        /// </summary>
        static JArray Run(IClientTask client, string host, string fetch, string tasks, string finish)
        {
            StandIns.Queue(host, fetch, tasks);
            client.FetchTask();
            // A failure sets a 20-minute punish time, so the next ExcuteTask would throw
            // RunningStatusException. Run therefore only suits batches where at most the last task
            // fails.
            while (client.HasTask())
            {
                // a success holds the client back for 20 ms
                Thread.Sleep(50);
                client.ExcuteTask();
            }
            // Returns every result posted to that path on the host since the last Reset, including
            // results from earlier Runs.
            return StandIns.Results(host, finish);
        }

        /// <summary>
        /// One log file per hour, named from the current local time.
        /// </summary>
        static string LogFile => Path.Combine(Environment.CurrentDirectory, "Log", $"log_{DateTime.Now:yyyyMMddHH}.txt");

        /// <summary>
        /// Starts the task loop on its own thread; the returned call stops it and tells whether the thread ended.
        /// </summary>
        static Func<bool> StartLoop()
        {
            var loop = new TxmClient();
            var thread = new Thread(loop.LoopForTask) { IsBackground = true };
            thread.Start();
            return () =>
            {
                // Clearing the private loop field lets the loop end; Join waits up to 30 seconds.
                typeof(TxmClient).GetField("loop", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(loop, false);
                return thread.Join(30000);
            };
        }

        static JObject RunTbRank(string keyword, string goodId, int type)
        {
            StandIns.Reset();
            // 10 is PCWW|WXWW, so any seller-search bit picks the New path. Type 3 gives 2 (New),
            // type 4 gives 0 (PddSku), and type 12 gives 8 (New).
            string finish = (type & 10) > 0 ? "ClientSpider/finishSkuRankTaskNew" : "ClientSpider/finishPddSkuRankTask";
            // keyword and goodId are put into the JSON without escaping, so they must not contain
            // quotes.
            return (JObject)Run(new TbRankClientTask(), StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", $"[{{\"keyword\":\"{keyword}\",\"goodId\":\"{goodId}\",\"type\":{type}}}]", finish).Single();
        }

        [Fact]
        public void MobileRankCountsOrganicItemsAcrossApiPages()
        {
            JObject r = RunTbRank("红色", "1006", 4);
            Assert.Equal(6, (int)r["rank"]);
            Assert.Equal(0, (int)r["adRank"]);
            Assert.True((bool)r["success"]);
        }

        [Fact]
        public void MobileSellerSearchReportsEachSellerItem()
        {
            JObject r = RunTbRank("红色", "shopA", 4 | 8);
            Assert.Equal(new[] { "1001", "1003", "1006", "2003" }, r["rankInfos"].Select(i => (string)i["goodId"]).OrderBy(s => s));
            Assert.Equal(3, (int)r["rank"]);
            Assert.Equal(1, (int)r["adRank"]);
            Assert.Equal(6, (int)r["rankInfos"].Single(i => (string)i["goodId"] == "1006")["rank"]);
        }

        [Fact]
        public void DesktopRankWalksAjaxPages()
        {
            JObject r = RunTbRank("红色", "1006", 1);
            Assert.Equal(6, (int)r["rank"]);
            Assert.Equal(0, (int)r["adRank"]);
            // the page walk keeps the findTbItemId defined on the first page
            JObject ad = RunTbRank("红色", "2003", 1);
            Assert.Equal(0, (int)ad["rank"]);
            Assert.Equal(3, (int)ad["adRank"]);
        }

        [Fact]
        public void DesktopRankStopsAtTheLastPageWhenAbsent()
        {
            JObject r = RunTbRank("红色", "9999", 1);
            Assert.Equal("当前无排名", (string)r["msg"]);
            // Exactly two ajax page requests are made before the walk stops.
            Assert.Equal(2, StandIns.Requests().Count(u => ((string)u).Contains("ajax=true")));
        }

        [Fact]
        public void DesktopSellerSearchReportsEachSellerItem()
        {
            JObject r = RunTbRank("红色", "shopB", 1 | 2);
            Assert.Equal(new[] { "1002", "1005", "2002" }, r["rankInfos"].Select(i => (string)i["goodId"]).OrderBy(s => s));
            Assert.Equal(2, (int)r["rankInfos"].Single(i => (string)i["goodId"] == "2002")["adRank"]);
        }

        [Fact]
        public void FailedSearchIsReportedAndHoldsTheClientBack()
        {
            StandIns.Reset();
            // The first task, with keyword "没有", fails, and the second is left queued.
            StandIns.Queue(StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"没有\",\"goodId\":\"shopA\",\"type\":3},{\"keyword\":\"红色\",\"goodId\":\"shopA\",\"type\":3}]");
            var client = new TbRankClientTask();
            client.FetchTask();
            client.ExcuteTask();
            JObject r = (JObject)StandIns.Results(StandIns.TaskHost, "ClientSpider/finishSkuRankTaskNew").Single();
            Assert.False((bool)r["success"]);
            Assert.Equal("Pc查询异常", (string)r["msg"]);
            // A deadline more than 19 minutes ahead shows the 20-minute failure penalty was
            // applied.
            Assert.True(client.PunishTime > DateTime.Now.AddMinutes(19));
            Assert.False(client.CheckCanExcute());
            // This call dequeues the second task before throwing, so it is dropped.
            Assert.Throws<Common.RunningStatusException>(() => client.ExcuteTask());
        }

        [Fact]
        public void BrokenSearchAnswersAreReportedAsFailures()
        {
            // a desktop page whose data lacks the item list, and a mobile API success without data
            var files = new JObject
            {
                ["/search"] = "<script>g_page_config = { mods: {} };</script>",
                ["/h5/mtop.taobao.wsearch.h5search/1.0/"] = "mtopjsonp1({\"ret\":[\"SUCCESS::调用成功\"]})",
            };
            StandIns.Reset(new JObject { ["files"] = files }.ToString());
            JObject pc = (JObject)Run(new TbRankClientTask(), StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"红色\",\"goodId\":\"1006\",\"type\":1}]", "ClientSpider/finishPddSkuRankTask").Single();
            // The JSON boolean false formats as "False".
            Assert.Equal("False:Pc查询异常", $"{pc["success"]}:{pc["msg"]}");
            // Index 1, because the desktop result from the previous Run is also recorded at this
            // path.
            JObject wx = (JObject)Run(new TbRankClientTask(), StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"红色\",\"goodId\":\"1006\",\"type\":4}]", "ClientSpider/finishPddSkuRankTask")[1];
            Assert.Equal("False:wx api调用失败", $"{wx["success"]}:{wx["msg"]}");
        }

        [Fact]
        public void OverloadAnswerFailsTheMobileSearch()
        {
            StandIns.Reset("{\"overload\":true}");
            JObject r = (JObject)Run(new TbRankClientTask(), StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"红色\",\"goodId\":\"1001\",\"type\":4}]", "ClientSpider/finishPddSkuRankTask").Single();
            Assert.Equal("wx api调用失败", (string)r["msg"]);
        }

        [Fact]
        public void JalvidorUsesItsOwnServer()
        {
            StandIns.Reset();
            JArray r = Run(new JalvidorTbRankClientTask(), Tasks, "ClientSpider/getRankSearchTask", "[{\"keyword\":\"红色\",\"goodId\":\"1002\",\"type\":4}]", "ClientSpider/finishRankSearchTask");
            Assert.Equal(2, (int)r.Single()["rank"]);
        }

        [Fact]
        public void FirstScreenReportsEveryItemWithoutLoadingPictures()
        {
            StandIns.Reset();
            JArray infos = (JArray)Run(new FirstScreenClientTask(), StandIns.TaskHost, "ClientSpider/getFirstScreenTask", "[{\"keyword\":\"红色\"}]", "ClientSpider/finishFirstScreenTask").Single()["rankInfos"];
            // The ad item gets adRank 1, and the organic items are numbered 1 to 3 in page order.
            Assert.Equal(new[] { "2001:0:1", "1001:1:0", "1002:2:0", "1003:3:0" }, infos.Select(i => $"{i["goodId"]}:{i["rank"]}:{i["adRank"]}"));
            Assert.DoesNotContain(StandIns.Requests(), u => ((string)u).Contains("alicdn.com"));
            // the same page loaded without the filter does fetch its pictures
            Run(new GetPddHtmlClientTask(), StandIns.TaskHost, "ClientSpider/getPddHtmlTask", "[{\"url\":\"https://s.taobao.com/search?q=%E7%BA%A2%E8%89%B2\"}]", "ClientSpider/finishPddHtmlTask");
            Assert.Contains(StandIns.Requests(), u => ((string)u).Contains("alicdn.com"));
        }

        [Fact]
        public void PddRankCountsOrganicAndAdGoods()
        {
            StandIns.Reset();
            JArray r = Run(new PddRankClientTask(), StandIns.TaskHost, "ClientSpider/getPddSkuRankTask",
                "[{\"keyword\":\"红色\",\"goodId\":\"1003\"},{\"keyword\":\"红色\",\"goodId\":\"2001\"},{\"keyword\":\"红色\",\"goodId\":\"1006\"}]", "ClientSpider/finishPddSkuRankTask");
            // Found goods have an empty msg. 1006 matches neither kind.
            Assert.Equal(new[] { "3:0:", "0:1:", "0:0:当前无排名" }, r.Select(i => $"{i["rank"]}:{i["adRank"]}:{i["msg"]}"));
        }

        [Fact]
        public void PddHtmlIsReported()
        {
            StandIns.Reset();
            JArray r = Run(new GetPddHtmlClientTask(), StandIns.TaskHost, "ClientSpider/getPddHtmlTask", "[{\"url\":\"http://mobile.yangkeduo.com/goods.html?goods_id=1004\"}]", "ClientSpider/finishPddHtmlTask");
            Assert.Contains("红色 运动鞋 C1", (string)r.Single()["html"]);
        }

        [Fact]
        public void LoopLogsWhatThrowsAndGoesOn()
        {
            StandIns.Reset();
            // The task "[1]" cannot become a KeyWordRank, so that fetch throws
            // JsonSerializationException, which the loop is expected to log before going on to the
            // next client.
            StandIns.Queue(StandIns.TaskHost, "ClientSpider/getFirstScreenTask", "[1]");
            StandIns.Queue(StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"红色\",\"goodId\":\"1001\",\"type\":4}]");
            Func<bool> stop = StartLoop();
            JArray results = null;
            // Polls once a second for up to 60 seconds, until the loop posts a result.
            for (int i = 0; i < 60 && (results?.Count ?? 0) == 0; i++)
            {
                Thread.Sleep(1000);
                results = StandIns.Results(StandIns.TaskHost, "ClientSpider/finishPddSkuRankTask");
            }
            Assert.True(stop());
            Assert.Equal(1, (int)results.Single()["rank"]);
            Assert.Contains("JsonSerializationException", File.ReadAllText(LogFile));
        }

        [Fact]
        public void LoopPausesAfterATaskThatThrows()
        {
            StandIns.Reset();
            // the failed first search holds the client back, so the second task throws
            StandIns.Queue(StandIns.TaskHost, "ClientSpider/getPddSkuRankTask?type=3", "[{\"keyword\":\"没有\",\"goodId\":\"shopA\",\"type\":3},{\"keyword\":\"红色\",\"goodId\":\"shopA\",\"type\":3}]");
            string logFile = LogFile;
            // Only log text written after this point is checked, because the hourly file may
            // already hold RunningStatusException from other tests.
            int logStart = File.Exists(logFile) ? File.ReadAllText(logFile).Length : 0;
            Func<bool> stop = StartLoop();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            TimeSpan failed = TimeSpan.Zero, thrown = TimeSpan.Zero;
            while (clock.Elapsed.TotalSeconds < 90 && thrown == TimeSpan.Zero)
            {
                Thread.Sleep(200);
                if (failed == TimeSpan.Zero && StandIns.Results(StandIns.TaskHost, "ClientSpider/finishSkuRankTaskNew").Count > 0)
                {
                    failed = clock.Elapsed;
                }
                if (File.Exists(logFile) && File.ReadAllText(logFile).Substring(logStart).Contains("RunningStatusException"))
                {
                    thrown = clock.Elapsed;
                }
            }
            Assert.True(stop());
            // the 5 second pause follows the failed task and the one that threw
            Assert.True(failed > TimeSpan.Zero && (thrown - failed).TotalSeconds > 8, $"{failed} {thrown}");
        }
    }
}
