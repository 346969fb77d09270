/*
 * Callback reporting whether a login succeeded, with a message.
 */
namespace UploadVisitor.UI.dataprocessing
{
    public delegate void LoginChangeHandle(bool isLogin, string msg);
}
