/*
 * Exception type that carries only a caller-supplied message.
 */
using System;

namespace UploadVisitor.Common
{
    public class LoginInvalidException : Exception
    {
        public LoginInvalidException(string msg)
            :base(msg)
        {
            
        }
    }
}
