/*
 * Runs a single polling loop over a fixed list of client tasks. While the current client has
 * queued work, the loop executes one task and then pauses five seconds. Otherwise it moves
 * round-robin to the next client and asks it to fetch tasks if it can run. Exceptions from any
 * client are logged and the loop continues. Idle rounds back off, adding one more second of sleep
 * each time, up to 60 extra seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UploadVisitor.Common;

namespace UploadVisitor.clienttask
{
    class TxmClient{
        IClientTask client;     

        List<IClientTask> clients;

        const int sleepTime = 5000;
        public bool isRunning = false;
        private bool loop;
        private int clientIndex=0;
        #region 创建查询对象
        public  TxmClient() {
            clients = new List<IClientTask>()
            {
                new FirstScreenClientTask(),
                new TbRankClientTask(),
                new JalvidorTbRankClientTask(),
                new PddRankClientTask(),
                new GetPddHtmlClientTask(),
            };
        }

       
        #endregion

        public void LoopForTask()
        {
            // isRunning stops a second call from starting another loop on the same instance.
            if (isRunning)
            {
                return;
            }
            isRunning = true;
            loop = true;
            // Extra idle seconds: reset when a task runs and grows by one per idle round up to 60,
            // so idle sleeps range from 5 to 65 seconds. Example: the third idle round in a row
            // sleeps 5 + 2 = 7 seconds.
            int sleeps = 0;
            while (loop)
            {
                try
                {
                    if (client?.HasTask() == true)
                    {
                        sleeps = 0;
                        try
                        {
                            client.ExcuteTask();
                        }
                        finally
                        {
                            // A task that throws is followed by the same pause.
                            Thread.Sleep(sleepTime);
                        }
                    }
                    else
                    {
                        client = SwitchTask();
                        if (client?.CheckCanExcute() == true)
                        {
                            client?.FetchTask();
                        }
                    }
                }
                catch (Exception e)
                {
                    e.WriteLog();
                }
                
                // Checked again after fetching, so a client that just fetched tasks runs them on
                // the next round without an idle sleep.
                if (client?.HasTask() != true)
                {
                    Thread.Sleep(sleepTime + sleeps * 1000);
                    if (sleeps < 60)
                    {
                        sleeps++;
                    }
                }
            }
        }
        /// <summary>
        /// Round-robin over clients. The index wraps to 0 after the last entry.
        /// </summary>
        private IClientTask SwitchTask() {
            IClientTask client = null;
            // With an empty list, null is returned on every call, and the loop just keeps
            // sleeping.
            if (clientIndex >= clients.Count)
            {//从头再来
                clientIndex = 0;
            }
            if (clientIndex < clients.Count)
            {
                client = clients[clientIndex];
            }
            clientIndex++;
            return client;
        }
    }
}
