/*
 * Hashes the UTF-8 bytes of text with MD5 and joins each byte formatted by format, so "x2" gives
 * 32 lower-case hex digits.
 */
using System.Security.Cryptography;
using System.Text;

namespace UploadVisitor.Utils
{
    class EncryptUtils
    {
        public static string MD5Encrypt(string text, string format)
        {
            StringBuilder sb = new StringBuilder();
            using (MD5 md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                {
                    sb.Append(b.ToString(format));
                }
            }
            return sb.ToString();
        }
    }
}
