/*
 * Drives the test server over plain HTTP. Reset clears its state and can load a JSON config, Queue
 * and Results push tasks and read outputs per host and path, and Requests lists what the server
 * received. Test parallelization is off for the whole assembly, so one test cannot reset this
 * shared server state while another is using it.
 */
using Newtonsoft.Json.Linq;
using System.Net;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UploadVisitor.Tests
{
    /// <summary>
    /// Control calls to the stand-in servers of stubs/server.py, reached through the proxy that stubs/run sets.
    /// </summary>
    static class StandIns
    {
        /// <summary>
        /// Control endpoints live under _stub/ on this host.
        /// </summary>
        public const string TaskHost = "http://pc.portal.example/";

        public static string Call(string url, string body = null)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // A null body sends a GET. Any other body, even "", is posted with UploadString.
                return body == null ? client.DownloadString(url) : client.UploadString(url, body);
            }
        }

        public static void Reset(string config = null)
        {
            // An empty body is still posted, so the reset goes out as a POST rather than a GET.
            Call(TaskHost + "_stub/reset", "");
            if (config != null)
            {
                Call(TaskHost + "_stub/config", config);
            }
        }

        public static void Queue(string host, string path, string tasks) => Call($"{host}_stub/tasks/{path}", tasks);

        public static JArray Results(string host, string path) => JArray.Parse(Call($"{host}_stub/results/{path}"));

        public static JArray Requests() => JArray.Parse(Call(TaskHost + "_stub/requests"));
    }
}
