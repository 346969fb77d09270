/*
 * Starts the client by preparing the SQLite database, then hands control to TxmClient's task loop.
 */
using System.Reflection;
using UploadVisitor.clienttask;

namespace UploadVisitor
{
    static class Program
    {
        /// <summary>
        /// Sent as the version query parameter with every task fetch.
        /// </summary>
        public static readonly string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        static void Main()
        {
            global::DS.SQLiteHandle.Instance.addColumn();
            new TxmClient().LoopForTask();
        }
    }
}
