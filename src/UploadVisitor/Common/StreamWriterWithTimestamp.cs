/*
 * StreamWriter that adds a local "[yyyy-MM-dd HH:mm:ss] " prefix to each string write.
 */
using System;
using System.IO;

namespace UploadVisitor.Common
{
    public class StreamWriterWithTimestamp : StreamWriter
    {
        public StreamWriterWithTimestamp(Stream stream) : base(stream) { }

        /// <summary>
        /// Called once per Write(string) or WriteLine(string) call, so each call gets the time at
        /// which it was made.
        /// </summary>
        string GetTimestamp()
        {
            return "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] ";
        }

        public override void Write(string value)
        {
            base.Write(GetTimestamp() + value);
        }

        /// <summary>
        /// Builds the whole line and sends it through base.Write, so the line gets exactly one
        /// prefix followed by NewLine.
        /// </summary>
        public override void WriteLine(string value)
        {
            base.Write(GetTimestamp() + value + NewLine);
        }
    }
}
