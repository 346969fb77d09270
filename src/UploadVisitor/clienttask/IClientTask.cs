/*
 * Contract that the task loop drives: check whether the client can run, fetch tasks, report
 * whether any are queued, execute one, and post its result; also a delegate that returns two ints
 * through out parameters for a string key.
 */
namespace UploadVisitor.clienttask
{
    interface IClientTask
    {
        void FetchTask();
        void ExcuteTask();
        void FeedBack(string result);
        bool HasTask();
        bool CheckCanExcute();
    }
    internal delegate void SearchRankInfo(string key, out int rank, out int rank_ad);
}
