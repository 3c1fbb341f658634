// Stand-in for Mono.Android's Android.Webkit: the web view loads nothing; it shows what it is asked
// and hands the page's events, which the launcher delivers, to the app's clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Graphics;
using Android.Net.Http;
using Android.Views;
using Java.Interop;
using Uri = Android.Net.Uri;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class JavascriptInterfaceAttribute : Attribute
    {
    }

    public enum CacheModes
    {
        Default = -1
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public CacheModes CacheMode { get; set; }
        /// <summary>
        /// Fixed here and read-only, unlike Android, where the string comes from the device's
        /// WebView and can be set by the app.
        /// </summary>
        public string UserAgentString { get; } = "Mozilla/5.0 (Linux; Android 9) AppleWebKit/537.36 Mobile Safari/537.36";

        public void SetGeolocationEnabled(bool flag)
        {
        }

        public void SetGeolocationDatabasePath(string databasePath)
        {
        }
    }

    public class WebView : View
    {
        readonly Dictionary<string, Java.Lang.Object> _javascriptInterfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; private set; }

        public WebViewClient WebViewClient { get; private set; } = new WebViewClient();

        public WebChromeClient WebChromeClient { get; private set; } = new WebChromeClient();

        internal IDownloadListener DownloadListener { get; private set; }

        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
        }

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void SetDownloadListener(IDownloadListener listener) => DownloadListener = listener;

        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) => _javascriptInterfaces[interfaceName] = obj;

        public void RemoveJavascriptInterface(string interfaceName) => _javascriptInterfaces.Remove(interfaceName);

        public void LoadUrl(string url) => LoadUrl(url, null);

        /// <summary>
        /// A javascript: URL runs in the page; any other is loaded, and the client hears of it afterwards.
        /// </summary>
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (url.StartsWith("javascript:"))
            {
                // Nothing is run: the script is only printed, unlike Android, which evaluates it
                // in the current page.
                Handset.Show("webview", "run " + url);
                return;
            }
            var headers = additionalHttpHeaders == null ? "" : " (" + string.Join(", ", additionalHttpHeaders.Select(h => h.Key + ": " + h.Value)) + ")";
            // No request is made, and OnPageFinished comes only from the launcher's "page" event,
            // whereas Android calls it when the load actually ends.
            Handset.Show("webview", "load " + url + headers);
            Url = url;
            Handset.Post(() => WebViewClient.OnPageStarted(this, url, null));
        }

        public void Reload()
        {
            Handset.Show("webview", "reload " + Url);
            Handset.Post(() => WebViewClient.OnPageStarted(this, Url, null));
        }

        /// <summary>
        /// Only printed: Url and the page stay as they are, unlike Android, which moves back
        /// through the history.
        /// </summary>
        public void GoBack() => Handset.Show("webview", "go back");

        /// <summary>
        /// The page calls interfaceName.method(argument): it reaches the method exported under that name.
        /// </summary>
        internal void CallFromPage(string interfaceName, string method, string argument)
        {
            var target = _javascriptInterfaces[interfaceName];
            target.GetType().GetMethods()
                .Single(m => m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null && m.GetCustomAttribute<ExportAttribute>()?.Name == method)
                .Invoke(target, new object[] { argument });
        }

        protected override void Dispose(bool disposing)
        {
            WebChromeClient.Dispose();
            WebViewClient.Dispose();
            base.Dispose(disposing);
        }
    }

    public interface IWebResourceRequest
    {
        Uri Url { get; }

        bool IsForMainFrame { get; }
    }

    class WebResourceRequest : IWebResourceRequest
    {
        public WebResourceRequest(string url)
        {
            Url = Uri.Parse(url);
        }

        public Uri Url { get; }

        /// <summary>
        /// The stand-in's page has no frames.
        /// </summary>
        public bool IsForMainFrame => true;
    }

    public class WebResourceError : Java.Lang.Object
    {
        internal WebResourceError(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public WebResourceResponse(string mimeType, string encoding, int statusCode, string reasonPhrase, IDictionary<string, string> responseHeaders, Stream data)
        {
            MimeType = mimeType;
            Encoding = encoding;
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            ResponseHeaders = responseHeaders;
            Data = data;
        }

        public string MimeType { get; }
        public string Encoding { get; }
        public int StatusCode { get; }
        public string ReasonPhrase { get; }
        public IDictionary<string, string> ResponseHeaders { get; }
        public Stream Data { get; }
    }

    public class SslErrorHandler : Java.Lang.Object
    {
    }

    public class WebViewClient : Java.Lang.Object
    {
        [Obsolete]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }

        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
        }

        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
        }
    }

    public interface IValueCallback
    {
        void OnReceiveValue(object value);
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string _message;
        readonly string _sourceId;
        readonly int _lineNumber;

        internal ConsoleMessage(string message, string sourceId, int lineNumber)
        {
            _message = message;
            _sourceId = sourceId;
            _lineNumber = lineNumber;
        }

        public string Message() => _message;
        public int LineNumber() => _lineNumber;
        public string SourceId() => _sourceId;
    }

    public class PermissionRequest : Java.Lang.Object
    {
        readonly string[] _resources;

        internal PermissionRequest(Uri origin, string[] resources)
        {
            Origin = origin;
            _resources = resources;
        }

        public Uri Origin { get; }

        public string[] GetResources() => _resources;

        public void Grant(string[] resources) => Handset.Show("permissions", "page granted " + string.Join(", ", resources));

        public void Deny() => Handset.Show("permissions", "page denied " + string.Join(", ", _resources));
    }

    public class GeolocationPermissions : Java.Lang.Object
    {
        public static GeolocationPermissions Instance { get; } = new GeolocationPermissions();

        public void ClearAll()
        {
        }

        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;

        public virtual void OnPermissionRequest(PermissionRequest request) => request.Deny();

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;

        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
        }

        public abstract class FileChooserParams : Java.Lang.Object
        {
        }
    }

    public interface IDownloadListener
    {
        void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength);
    }

    /// <summary>
    /// Cookies by host, in the order they were set; all of them last only for the session.
    /// </summary>
    public class CookieManager : Java.Lang.Object
    {
        readonly Dictionary<string, List<KeyValuePair<string, string>>> _cookies = new Dictionary<string, List<KeyValuePair<string, string>>>();

        public static CookieManager Instance { get; } = new CookieManager();

        internal void SetCookie(string url, string value)
        {
            var host = new System.Uri(url).Host;
            // The whole value, attributes such as path or expires included, is stored and comes
            // back from GetCookie, unlike Android, which returns only name=value pairs; the text
            // before the first '=' names the cookie.
            var name = value.Split('=')[0];
            if (!_cookies.TryGetValue(host, out var cookies))
                _cookies[host] = cookies = new List<KeyValuePair<string, string>>();
            cookies.RemoveAll(c => c.Key == name);
            cookies.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// As Android answers: "a=1; b=2", or null where the host has none.
        /// </summary>
        public string GetCookie(string url) =>
            _cookies.TryGetValue(new System.Uri(url).Host, out var cookies) && cookies.Count > 0 ? string.Join("; ", cookies.Select(c => c.Value)) : null;

        public void RemoveSessionCookie() => _cookies.Clear();

        public void RemoveAllCookie()
        {
            _cookies.Clear();
            Handset.Show("cookies", "all removed");
        }

        public void SetAcceptThirdPartyCookies(WebView webview, bool accept)
        {
        }
    }

    public static class URLUtil
    {
        /// <summary>
        /// The file name from Content-Disposition, else the URL's last path segment, else "downloadfile";
        /// one without an extension gets .bin.
        /// </summary>
        public static string GuessFileName(string url, string contentDisposition, string mimeType)
        {
            // mimeType is ignored here, unlike Android, which takes the extension from a known
            // MIME type before falling back to .bin.
            var name = contentDisposition?.Split("filename=").Skip(1).FirstOrDefault()?.Trim('"', ' ', ';')
                ?? System.Uri.UnescapeDataString(new System.Uri(url).AbsolutePath.Split('/').Last());
            if (name == "")
                name = "downloadfile";
            return name.Contains('.') ? name : name + ".bin";
        }
    }
}
