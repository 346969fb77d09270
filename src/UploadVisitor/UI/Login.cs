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

}
