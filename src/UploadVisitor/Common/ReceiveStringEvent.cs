/*
 * Callback signature carrying a sender, an unsigned flag and a string.
 */
namespace UploadVisitor.Common
{
    public delegate void ReceiveStringEvent(object sender, uint flag, string str);
}
