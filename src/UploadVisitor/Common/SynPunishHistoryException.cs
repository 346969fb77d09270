/*
 * Exception type that carries only a caller-supplied message.
 */
using System;

namespace UploadVisitor.Common
{
    class SynPunishHistoryException : Exception
    {
        public SynPunishHistoryException(string msg):base(msg) { }
    }
}
