/*
 * Searches desktop Taobao for the task's keyword and records every item the getTbItemInfo script
 * returns from the page. The organic and promoted items are numbered separately. A picture filter
 * is registered on the shared browser only for this search.
 */
using EO.WebBrowser;
using System.Collections.Generic;
using System.Web;
using UploadVisitor.Common;
using UploadVisitor.Model;

namespace UploadVisitor.clienttask
{
    /// <summary>
    /// 关键词 PC 搜索首屏：首屏每个宝贝连同它的自然或推广位置一起反馈
    /// </summary>
    class FirstScreenClientTask : AClientTask<KeyWordRank>
    {
        /// <summary>
        /// The first argument matches picture URLs on the g-search1 to g-search3 hosts.
        /// </summary>
        private readonly PictureFilterHandle filter_pc = new PictureFilterHandle("https://g-search[123]\\.alicdn\\.com/img/bao/uploaded.*?", "https://img.alicdn.com/imgextra");

        private void searchFirstScreen()
        {
            //过滤
            workWebView.RegisterResourceHandler(filter_pc);
            // The finally block removes the filter even when the search throws, so other clients
            // using the shared browser load pictures normally.
            try
            {
                LoadAndWait($"https://s.taobao.com/search?q={HttpUtility.UrlEncode(CurrentTask.keyword)}&source=tbsy&style=grid&tab=all");
                JSArray result = workWebView.EvalScript(Properties.Resources.getTbItemInfo) as JSArray;
                // A null or empty script result turns into a failed task through ExcuteSearch.
                if ((result?.Length ?? 0) <= 0)
                {
                    throw new SearchRankException("Pc查询异常");
                }
                int normalIndex = 0;
                int prmIndex = 0;
                CurrentTask.rankInfos = new List<RankInfo>();
                foreach (JSObject o in result)
                {
                    RankInfo r = new RankInfo();
                    r.goodId = o["nid"]?.ToString();
                    r.title = o["raw_title"]?.ToString();
                    r.hd_thumb_url = o["pic_url"]?.ToString();
                    r.price = o["view_price"]?.ToString();
                    // Items whose p4p is "1" count as promoted. For example, the sequence ad,
                    // organic, organic gives adRank 1, then rank 1, then rank 2, and the other
                    // field stays 0.
                    if ("1".Equals(o["p4p"]?.ToString()))
                    {
                        r.adRank = ++prmIndex;
                    }
                    else
                    {
                        r.rank = ++normalIndex;
                    }
                    CurrentTask.rankInfos.Add(r);
                }
            }
            finally
            {
                workWebView.UnregisterResourceHandler(filter_pc);
            }
        }

        public override void ExcuteTask()
        {
            ExcuteSearch(searchFirstScreen);
        }

        public override void FeedBack(string result)
        {
            FeedBack("ClientSpider/finishFirstScreenTask", result);
        }

        public override void FetchTask()
        {
            FetchTask("ClientSpider/getFirstScreenTask");
        }
    }
}
