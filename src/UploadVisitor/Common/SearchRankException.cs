/*
 * Exception type that carries only a caller-supplied message.
 */
using System;


namespace UploadVisitor.Common
{
    class SearchRankException : Exception
    {
        public SearchRankException(string msg)
            :base(msg){ }
    }
}
