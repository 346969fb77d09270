/*
 * Delegate signatures: one taking a URL, one taking a browser request and its response, and one
 * taking a request; two of them return bool.
 */
using EO.WebBrowser;

namespace UploadVisitor.UI
{
    public delegate bool FilterUrl(string url);
    public delegate void SetProcessRequest(EO.WebBrowser.Request request, EO.WebBrowser.Response response);
    public delegate bool SetMatch(EO.WebBrowser.Request r);
}
