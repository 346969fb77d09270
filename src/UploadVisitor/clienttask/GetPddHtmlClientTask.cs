/*
 * Loads the task's URL in the shared browser and stores the page's full HTML in the task, which
 * ExcuteSearch then reports to the server.
 */
using UploadVisitor.Common;
using UploadVisitor.Model;

namespace UploadVisitor.clienttask
{
    /// <summary>
    /// 打开任务给出的页面并反馈页面 HTML
    /// </summary>
    class GetPddHtmlClientTask : AClientTask<PddHtmlTask>
    {
        private void getPddHtml()
        {
            // A page that fails to load becomes a failed task with this message.
            if (!LoadAndWait(CurrentTask.url))
            {
                throw new SearchRankException("Pdd页面获取异常");
            }
            // The ?. call leaves html null when the script gives no value.
            CurrentTask.html = workWebView.EvalScript("document.documentElement.outerHTML")?.ToString();
        }

        public override void ExcuteTask()
        {
            ExcuteSearch(getPddHtml);
        }

        public override void FeedBack(string result)
        {
            FeedBack("ClientSpider/finishPddHtmlTask", result);
        }

        public override void FetchTask()
        {
            FetchTask("ClientSpider/getPddHtmlTask");
        }
    }
}
