/*
 * Exception with a fixed default message or a caller-supplied one.
 */
using System;

namespace UploadVisitor.Common
{
    class RunningStatusException : Exception
    {
        public RunningStatusException():base("运行状态异常") { }
        public RunningStatusException(string msg): base(msg){ }
    }
}
