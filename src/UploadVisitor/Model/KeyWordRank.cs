/*
 * Task models exchanged with the task server as JSON. The client fills in the result fields and
 * sends the whole object back. ClientTaskResult carries the success flag and message that every
 * task reports.
 */
using System;
using System.Collections.Generic;

namespace UploadVisitor.Model
{
    /// <summary>
    /// 查询类型：PC/无线 端的排名查询和旺旺(卖家)查询
    /// </summary>
    [Flags]
    enum CLIENTYPE
    {
        PCRANK = 0x0001,
        PCWW = 0x0002,
        WXRANK = 0x0004,
        WXWW = 0x0008
    }

    /// <summary>
    /// 任务的执行结果：失败时 success 为 false，msg 为原因
    /// </summary>
    abstract class ClientTaskResult
    {
        public string msg { get; set; }
        /// <summary>
        /// A task counts as successful unless a failed search sets this to false.
        /// </summary>
        public bool success { get; set; } = true;
    }

    /// <summary>
    /// 关键词排名任务及其结果
    /// </summary>
    class KeyWordRank : ClientTaskResult
    {
        public string keyword { get; set; }
        public string goodId { get; set; }
        public CLIENTYPE type { get; set; }
        /// <summary>
        /// A value of 0 or less means no position was found. PddRankClientTask only fills the field
        /// while it is still at or below 0.
        /// </summary>
        public int rank { get; set; }
        public int adRank { get; set; }
        /// <summary>
        /// Filled by FirstScreenClientTask with one entry per item on the first screen.
        /// </summary>
        public List<RankInfo> rankInfos { get; set; }
    }

    /// <summary>
    /// 搜索结果中的一个宝贝
    /// </summary>
    class RankInfo
    {
        public string goodId { get; set; }
        public string title { get; set; }
        public string hd_thumb_url { get; set; }
        public string price { get; set; }
        public int rank { get; set; }
        public int adRank { get; set; }
    }

    /// <summary>
    /// 页面抓取任务及其结果
    /// </summary>
    class PddHtmlTask : ClientTaskResult
    {
        public string url { get; set; }
        /// <summary>
        /// Output: the page's outerHTML, or null if the script gives no value.
        /// </summary>
        public string html { get; set; }
    }
}
