/*
 * Finds the task's goodId among the goods that the getPddGoods script reads from a Pinduoduo
 * search page. Organic and ad goods are counted separately, and the task records the first organic
 * position and the first ad position.
 */
using EO.WebBrowser;
using System.Web;
using UploadVisitor.Common;
using UploadVisitor.Model;

namespace UploadVisitor.clienttask
{
    /// <summary>
    /// 拼多多关键词排名：goodId 在搜索页自然商品和推广商品中的位置
    /// </summary>
    class PddRankClientTask : AClientTask<KeyWordRank>
    {
        private void searchPddRank()
        {
            LoadAndWait(Constant.PddSearchUrl + HttpUtility.UrlEncode(CurrentTask.keyword));
            JSArray goods = workWebView.EvalScript(Properties.Resources.getPddGoods) as JSArray;
            // Only a missing result fails the task. An empty array instead ends with the "no rank"
            // message.
            if (goods == null)
            {
                throw new SearchRankException("Pdd查询异常");
            }
            int normalIndex = 0;
            int adIndex = 0;
            // Both counters advance for every good, not only for matches, so positions are 1-based
            // within each kind. With the goods ad A, B, C, D and goodId D, rank is 3 and adRank is
            // 0.
            foreach (JSObject o in goods)
            {
                bool isAd = "1".Equals(o["ad"]?.ToString());
                if (isAd)
                {
                    adIndex++;
                }
                else
                {
                    normalIndex++;
                }
                if (CurrentTask.goodId.Equals(o["goods_id"]?.ToString()))
                {
                    // The "at or below zero" checks keep the first match of each kind. A value
                    // above zero that came with the fetched task is kept as well.
                    if (isAd && CurrentTask.adRank <= 0)
                    {
                        CurrentTask.adRank = adIndex;
                    }
                    if (!isAd && CurrentTask.rank <= 0)
                    {
                        CurrentTask.rank = normalIndex;
                    }
                }
            }
            // Finding nothing still counts as a success: success stays true and only msg is set.
            if (CurrentTask.rank <= 0 && CurrentTask.adRank <= 0)
            {
                CurrentTask.msg = "当前无排名";
            }
        }

        public override void ExcuteTask()
        {
            ExcuteSearch(searchPddRank);
        }

        public override void FeedBack(string result)
        {
            FeedBack("ClientSpider/finishPddSkuRankTask", result);
        }

        public override void FetchTask()
        {
            FetchTask("ClientSpider/getPddSkuRankTask");
        }
    }
}
