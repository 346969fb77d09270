/*
 * One log entry mapped to DS columns. Inserts go through DataAccess. deleteLog removes rows whose
 * createTime is older than a Unix-seconds cutoff.
 */
using System;
using DS;

namespace UploadVisitor.Model
{
    class Log
    {
        
        [global::DS.Column("logtype")]
        public string logtype { set; get; }
        [global::DS.Column("loglev")]
        public long loglev { set; get; }
        [global::DS.Column("msg")]
        public string msg { set; get; }
        [global::DS.Column("occurTime")]
        public DateTime occurTime { set; get; }
        /// <summary>
        /// Differs from the other columns by its attribute flags. The constructor never sets it.
        /// </summary>
        [global::DS.Column("createTime", true, false)]
        public DateTime createTime { set; get; }


        public Log(string type,long lev,string message,DateTime time)
        {
            logtype = type;
            loglev = lev;
            msg = message;
            occurTime = time;
        }

        public void AddLog()
        {
            global::DS.Mapping.DataAccess access = new global::DS.Mapping.DataAccess();
            access.insert(this);
        }

        /// <summary>
        /// Input that does not parse as a long is ignored without deleting. Only the parsed number
        /// reaches the SQL fragment, where SQLite's datetime with 'unixepoch' and 'localtime' turns
        /// it into local time to compare with createtime.
        /// </summary>
        public static void deleteLog(string stamp)
        {
            if (!long.TryParse(stamp, out long seconds))
                return;
            string sql = $"and createtime < datetime({seconds}, 'unixepoch','localtime');";
            global::DS.Mapping.DataAccess access = new global::DS.Mapping.DataAccess();
            access.delete<Log>(sql);
        }
    }
}
