/*
 * Browser resource handler that claims requests by URL prefix or regex.
 */
using EO.WebBrowser;
using System;
using System.Text.RegularExpressions;

namespace UploadVisitor.Common
{
    public class PictureFilterHandle : ResourceHandler
    {
        public PictureFilterHandle(string pattern) : base(90, 10240)
        {
            this.reg = new Regex(pattern);
        }

        public PictureFilterHandle(string pattern, string prefix) : this(pattern)
        {
            this.prefix = prefix;
        }

        /// <summary>
        /// Claims a request when a non-empty prefix starts the URL or the regex finds a match
        /// anywhere in it. An empty prefix leaves only the regex test.
        /// </summary>
        public override bool Match(Request request)
        {
            return (!string.IsNullOrEmpty(prefix) && request.Url.StartsWith(prefix)) || this.reg.Match(request.Url).Success;
        }

        /// <summary>
        /// Leaves the response untouched for every matched request.
        /// </summary>
        public override void ProcessRequest(Request request, Response response)
        {
        }

        private Regex reg;
        private string prefix = string.Empty;
    }
}
