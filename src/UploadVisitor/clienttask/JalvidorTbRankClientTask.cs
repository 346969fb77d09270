/*
 * Same rank search as TbRankClientTask, but pointed at its own task host: it overrides the host
 * set during construction, the endpoint tasks are fetched from and the endpoint results are posted
 * to. Execution is inherited unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System;
using System.Collections.Generic;
using UploadVisitor.Model;
using UploadVisitor.Utils;

namespace UploadVisitor.clienttask
{
    class JalvidorTbRankClientTask : TbRankClientTask
    {
        protected override void SetHost() {
            Host = "http://tasks.example/";
        }
        /// <summary>
        /// 完成排名反馈
        /// </summary>
        /// <param name="result"></param>
        public override void FeedBack(string result)
        {

            string path = "ClientSpider/finishRankSearchTask";
            // Unlike the base class, every result goes to this one path, whatever the task type.
            HttpUtils.PostWebRequest($"{Host}{path}", "result=" + HttpUtility.UrlEncode(result), null, lastPost: false);
        }

        public override void FetchTask()
        {
            string json = HttpUtils.HttpGetText($"{Host}ClientSpider/getRankSearchTask?version={Program.Version}", null, 15000);
            if (!string.IsNullOrEmpty(json))
            {
                JObject o = JObject.Parse(json);
                // Tasks are queued only when isOk is true; an empty response or one with isOk
                // false queues nothing.
                if (Convert.ToBoolean(o["isOk"]))
                {
                    List<KeyWordRank> krs = JsonConvert.DeserializeObject<List<KeyWordRank>>(o["res"].ToString());
                    foreach (var x in krs)
                    {
                        AppendTask(x);
                    }
                }
            }
        }
    }
}
