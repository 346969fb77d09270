/*
 * Login type and state enums, plus a static event through which any code broadcasts login state
 * changes. OnTxgLoginInfoChanged wraps the flags and type in TxgInfoChangedEventArgs and invokes
 * every subscriber, and does nothing when there are none. TxgLoginInfo values are distinct bits,
 * so states can be combined with OR and tested with AND.
 */
namespace UploadVisitor.UI
{
    public enum LoginType
    {
        Txg = 1,
        Txm = 2
    }

    public enum TxgLoginInfo
    {
        TxgLogout = 0x0000,
        TxgLogin = 0x0001,
        TxgExit = 0x0002,
        TxgReg = 0x0004,
        TxgFindPW = 0x0008
    }

    public delegate void TxgInfoChanged(object sender, TxgInfoChangedEventArgs e);

    public delegate void SelectMainTabChanged(object sender, int index);

    public delegate void CheckUpdate();

    public class TxgInfoChangedEventArgs : System.EventArgs
    {
        public TxgLoginInfo TxgInfo { get; set; }
        public LoginType LoginType { get; set; }
    }

    public class Login
    {
        public static event TxgInfoChanged TxgLoginInfoChanged;

        /// <summary>
        /// 通知登录信息变化
        /// </summary>
        public static void OnTxgLoginInfoChanged(object sender, TxgLoginInfo info, LoginType type)
        {
            TxgLoginInfoChanged?.Invoke(sender, new TxgInfoChangedEventArgs { TxgInfo = info, LoginType = type });
        }
    }

}
