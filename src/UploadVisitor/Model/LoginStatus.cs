/*
 * Login progress stages with values 0, 1, 2 and 4.
 */
namespace UploadVisitor.Model
{
    enum LoginStatus
    {
        Default = 0,
        Begin = 1,
        Checking = 2,
        End = 4
    }
}
