// Stand-in for the EO.WebBrowser engine (an embedded Chromium browser that no registry here serves):
// only the members the program calls, driving Debian's chromium headless through PuppeteerSharp.
// Settings: EO_WEBBROWSER_CHROMIUM (default /usr/bin/chromium) and EO_WEBBROWSER_ACCEPT_INSECURE_CERTS=1
// to accept the certificate of a local stand-in https server; chromium follows http_proxy/https_proxy.
using PuppeteerSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace EO.WebBrowser
{
    public class WebView
    {
        private IBrowser browser;
        private IPage page;
        private readonly List<ResourceHandler> handlers = new List<ResourceHandler>();

        private IPage Page
        {
            get
            {
                lock (handlers)
                {
                    if (page == null)
                    {
                        var options = new LaunchOptions
                        {
                            ExecutablePath = Environment.GetEnvironmentVariable("EO_WEBBROWSER_CHROMIUM") ?? "/usr/bin/chromium",
                            Headless = true,
                            AcceptInsecureCerts = Environment.GetEnvironmentVariable("EO_WEBBROWSER_ACCEPT_INSECURE_CERTS") == "1",
                            Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-quic", "--no-first-run", "--disable-background-networking", "--disable-component-update", "--disable-sync" },
                        };
                        browser = Puppeteer.LaunchAsync(options).GetAwaiter().GetResult();
                        AppDomain.CurrentDomain.ProcessExit += (s, e) => browser.CloseAsync().Wait(5000);
                        page = browser.NewPageAsync().GetAwaiter().GetResult();
                        page.SetRequestInterceptionAsync(true).GetAwaiter().GetResult();
                        page.Request += OnRequest;
                    }
                    return page;
                }
            }
        }

        private async void OnRequest(object sender, RequestEventArgs e)
        {
            var request = new Request(e.Request.Url);
            ResourceHandler handler;
            lock (handlers)
            {
                handler = handlers.FirstOrDefault(h => h.Match(request));
            }
            if (handler == null)
            {
                await e.Request.ContinueAsync();
                return;
            }
            var response = new Response();
            handler.ProcessRequest(request, response);
            await e.Request.RespondAsync(new ResponseData { Status = System.Net.HttpStatusCode.OK, BodyData = response.OutputStream.ToArray() });
        }

        public bool IsLoading => !"complete".Equals(EvalScript("document.readyState"));

        /// <summary>Loads url and returns once the page has loaded; false when it could not be loaded.</summary>
        public bool LoadUrlAndWait(string url)
        {
            try
            {
                var response = Page.GoToAsync(url, WaitUntilNavigation.Load).GetAwaiter().GetResult();
                return response != null;
            }
            catch (Exception e) when (e is PuppeteerException || e is TimeoutException)
            {
                return false;
            }
        }

        /// <summary>Runs script in the page and returns its value as bool, number, string, JSObject, JSArray or null.</summary>
        public object EvalScript(string script)
        {
            JsonElement? value = Page.EvaluateExpressionAsync<JsonElement?>(script).GetAwaiter().GetResult();
            return value.HasValue ? ToObject(value.Value) : null;
        }

        /// <summary>The text of the page's body.</summary>
        public string GetText()
        {
            return EvalScript("document.body ? document.body.innerText : ''") as string ?? string.Empty;
        }

        public void RegisterResourceHandler(ResourceHandler handler)
        {
            lock (handlers)
            {
                handlers.Add(handler);
            }
        }

        public void UnregisterResourceHandler(ResourceHandler handler)
        {
            lock (handlers)
            {
                handlers.Remove(handler);
            }
        }

        internal static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt32(out int i) ? (object)i : e.GetDouble();
                case JsonValueKind.Object: return new JSObject(e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value)));
                case JsonValueKind.Array: return new JSArray(e.EnumerateArray().Select(ToObject).ToArray());
                default: return null;
            }
        }
    }

    public class JSObject
    {
        private readonly Dictionary<string, object> properties;

        internal JSObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string name] => properties.TryGetValue(name, out object value) ? value : null;
    }

    public class JSArray : IEnumerable
    {
        private readonly object[] items;

        internal JSArray(object[] items)
        {
            this.items = items;
        }

        public int Length => items.Length;

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A handler registered on a WebView answers every request its Match takes with what ProcessRequest writes.</summary>
    public abstract class ResourceHandler
    {
        protected ResourceHandler(int first, int second)
        {
        }

        public abstract bool Match(Request request);

        public abstract void ProcessRequest(Request request, Response response);
    }

    public class Request
    {
        internal Request(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    public class Response
    {
        public MemoryStream OutputStream { get; } = new MemoryStream();
    }
}
