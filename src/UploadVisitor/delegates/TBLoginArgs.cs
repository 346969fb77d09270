/*
 * Login options: remember flag, sync flag and account name.
 */
namespace UploadVisitor.delegates
{
    public class TBLoginArgs
    {
        public bool remember { get; set; }

        public bool isSyn { get; set; }

        public string Wangwang { get; set; }

    }
}
