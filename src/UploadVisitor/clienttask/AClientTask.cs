/*
 * Base class for every task client. FetchTask pulls a JSON list of tasks from Host plus a path
 * into a per-instance queue. A subclass's ExcuteTask then calls ExcuteSearch, which dequeues one
 * task and checks PunishTime. It runs the subclass's search on the shared browser and posts the
 * serialized task to the subclass's finish path. Call FetchTask before ExcuteTask, because Dequeue
 * on an empty queue throws InvalidOperationException.
 */
using EO.WebBrowser;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web;
using UploadVisitor.Common;
using UploadVisitor.Model;
using UploadVisitor.Utils;

namespace UploadVisitor.clienttask
{
    /// <summary>
    /// 任务客户端基类：任务队列、惩罚时间和共用的浏览器
    /// </summary>
    abstract class AClientTask<T> : IClientTask where T : ClientTaskResult
    {
        /// <summary>
        /// 循环一次只执行一个客户端，所以所有客户端共用一个浏览器
        /// </summary>
        protected static readonly WebView workWebView = new WebView();
        protected Queue<T> task_queue = new Queue<T>();

        public string Host { get; protected set; }
        /// <summary>
        /// PunishTime 初始为最小值，启动时即可执行
        /// </summary>
        public DateTime PunishTime { get; set; }
        public T CurrentTask { get; protected set; }

        protected AClientTask()
        {
            // SetHost is virtual, so an override runs here, before the derived constructor body.
            SetHost();
        }

        protected virtual void SetHost()
        {
            Host = Constant.BaseUrl;
        }

        public void AppendTask(T task)
        {
            task_queue.Enqueue(task);
        }

        public bool HasTask()
        {
            return task_queue.Count > 0;
        }

        public bool CheckCanExcute()
        {
            return DateTime.Now >= PunishTime;
        }

        /// <summary>
        /// 取出下一个任务；惩罚时间未过时抛出 RunningStatusException
        /// </summary>
        protected void CheckBeforeExcute()
        {
            // The task is dequeued before the time check, so a task rejected by the exception is
            // not put back and gets no feedback.
            CurrentTask = task_queue.Dequeue();
            if (!CheckCanExcute())
            {
                throw new RunningStatusException();
            }
        }

        protected bool LoadAndWait(string url)
        {
            return workWebView.LoadUrlAndWait(url);
        }

        /// <summary>
        /// 从 Host 的 path 取任务，返回 {"isOk": ..., "res": [...]}，res 中的任务全部入队
        /// </summary>
        protected void FetchTask(string path)
        {
            // An empty reply queues nothing. Invalid JSON throws from JObject.Parse.
            string json = HttpUtils.HttpGetText($"{Host}{path}?version={Program.Version}", null, 15000);
            if (!string.IsNullOrEmpty(json))
            {
                JObject o = JObject.Parse(json);
                if (Convert.ToBoolean(o["isOk"]))
                {
                    // The whole list is converted before anything is queued, so if any item cannot
                    // become T, none of the batch is queued and the JSON exception propagates.
                    foreach (var x in o["res"].ToObject<List<T>>())
                    {
                        AppendTask(x);
                    }
                }
            }
        }

        protected void FeedBack(string path, string result)
        {
            // The result is sent as a URL-encoded form field named result.
            HttpUtils.PostWebRequest($"{Host}{path}", "result=" + HttpUtility.UrlEncode(result), null, lastPost: false);
        }

        /// <summary>
        /// 执行 search 并反馈当前任务；查询失败时记下原因，也反馈，并暂停 20 分钟
        /// </summary>
        protected void ExcuteSearch(Action search)
        {
            CheckBeforeExcute();
            try
            {
                search();
                // A success delays the next task by 20 milliseconds; a caught failure delays it by
                // 20 minutes.
                PunishTime = DateTime.Now.AddMilliseconds(20);
            }
            catch (SearchRankException e)
            {
                CurrentTask.success = false;
                CurrentTask.msg = e.Message;
                PunishTime = DateTime.Now.AddMinutes(20);
            }
            // Reached for both success and caught failure, so the server always gets the task with
            // its success and msg values.
            FeedBack(JsonConvert.SerializeObject(CurrentTask));
        }

        public abstract void FetchTask();
        public abstract void ExcuteTask();
        public abstract void FeedBack(string result);
    }
}
