/*
 * Reads and writes the baseinfo table's content by baseid, optionally narrowed by basename, on
 * SQLiteHandle's other connection. Each method builds SQL text by embedding values as quoted
 * literals after Escape doubles their single quotes. Reads return the first row's content or an
 * empty string.
 */
using System;
using System.Linq;
using DS;


namespace UploadVisitor.DS.Mapping
{
    class BaseInfoMapping
    {
        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted literal, for example it's
        /// becomes it''s. Null stays null, which concatenates as an empty literal.
        /// </summary>
        private static string Escape(string value) => value?.Replace("'", "''");

        /// <summary>
        /// With several rows for one id, whichever row the query returns first wins. No row, or a
        /// null table, gives string.Empty.
        /// </summary>
        public static string GetBaseinfoById(string id) {
            string result = string.Empty;
            string sql = "select content from baseinfo where baseid='" + Escape(id) + "'";
            var dt = SQLiteHandle.Instance.QueryForOtherConn(sql);
            if (dt?.Rows?.Count > 0)
            {
                result = dt.Rows[0][0].ToString();
            }
            return result;
        }
        public static string GetBaseinfoByIdAndName(string id,string name)
        {
            string result = string.Empty;
            string sql = "select content from baseinfo where baseid='" + Escape(id) + "' and basename ='"+Escape(name) + "'";
            var dt = SQLiteHandle.Instance.QueryForOtherConn(sql);
            if (dt?.Rows?.Count > 0)
            {
                result = dt.Rows[0][0].ToString();
            }
            return result;
        }
        /// <summary>
        /// Positional VALUES assumes the table's columns run baseid, basename, content.
        /// </summary>
        public static void save(string id, string name, string content) {
            string sql = string.Format("insert into baseinfo values('{0}','{1}','{2}')", Escape(id), Escape(name), Escape(content));
            SQLiteHandle.Instance.executeForOtherConn(sql);
        }
        /// <summary>
        /// Without a name, every row with this baseid gets the new content, whatever its basename.
        /// </summary>
        public static void update(string id,string content) {
            string sql = string.Format("update baseinfo set content = '{0}' where baseid = '{1}'", Escape(content), Escape(id));
            SQLiteHandle.Instance.executeForOtherConn(sql);
        }
        public static void update(string id, string name, string content)
        {
            string sql = string.Format("update baseinfo set content = '{0}' where baseid = '{1}' and basename = '{2}'", Escape(content), Escape(id), Escape(name));
            SQLiteHandle.Instance.executeForOtherConn(sql);
        }
        /// <summary>
        /// Removes the rows for every basename under this baseid.
        /// </summary>
        public static void delete(string id)
        {
            string sql = "delete from baseinfo where baseid = '" + Escape(id) + "'";
            SQLiteHandle.Instance.executeForOtherConn(sql);
        }
    }
}
