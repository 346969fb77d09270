/*
 * Extension and helper methods for timestamps, digit checks, hourly log files and a remote yes/no
 * lookup. Each method stands alone and they share no state. WriteLog swallows every exception, and
 * CheckHelpCopy turns any failure into false, so callers never see an error from either.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

using System.Runtime;
using UploadVisitor.Model;
using Newtonsoft.Json.Linq;
using UploadVisitor.Utils;

namespace UploadVisitor.Common
{
    public static class Expands
    {
        /// <summary>
        /// Subtracts the tick count of 1970-01-01 UTC and divides by 10,000 ticks per millisecond.
        /// For example, one second after the epoch is 10,000,000 ticks, which gives 1000.
        /// </summary>
        public static long ToTimeStampMs(this DateTime dt)
        {
            return (dt.ToUniversalTime().Ticks - 621355968000000000) / TimeSpan.TicksPerMillisecond;
        }
        /// <summary>
        /// Null or empty returns false before the regex runs, because "^\d*$" would otherwise
        /// accept an empty string.
        /// </summary>
        public static bool IsDigits(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            return Regex.IsMatch(value, "^\\d*$");
        }

        public static void WriteLog(this Exception e)
        {
            WriteLog(Environment.NewLine + " Exception:" + e + Environment.NewLine + " ToString:" + e.ToString());
        }

        /// <summary>
        /// Appends to Log\log_yyyyMMddHH.txt under the current directory, so each clock hour gets a
        /// new file. Every entry is the local time, the text and a blank line.
        /// </summary>
        public static void WriteLog(string Info)
        {
            StreamWriter sw = null;
            // Every failure, such as a locked file or a missing permission, is dropped silently,
            // so logging never throws.
            try
            {
                var path = Environment.CurrentDirectory + "\\Log";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                sw = new StreamWriter(path + "/log_" + DateTime.Now.ToString("yyyyMMddHH") + ".txt", true, Encoding.UTF8);
                sw.WriteLine(DateTime.Now);
                sw.WriteLine(Info);
                sw.WriteLine("");
            }
            catch { }
            finally
            {
                sw?.Close();
                sw?.Dispose();
            }
        }

        /// <summary>
        /// Returns true only if the GET returns within 15 seconds, parses as JSON and has an "isOk"
        /// value that converts to true. An empty reply, bad JSON or a missing key all give false.
        /// </summary>
        public static bool CheckHelpCopy(string sid)
        {
            bool result = false;
            string res = HttpUtils.HttpGetText($"{Constant.BaseUrl}TXMZonghengController/helpCopy?sid={sid}", null, 15000);
            if (!string.IsNullOrEmpty(res))
            {
                try
                {
                    var resObj = JObject.Parse(res);
                    if (resObj?["isOk"] != null)
                    {
                        result = Convert.ToBoolean(resObj["isOk"]);
                    }
                }
                catch { }
            }
            return result;
        }
    }
}
