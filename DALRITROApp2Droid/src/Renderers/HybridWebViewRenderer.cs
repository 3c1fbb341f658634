using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Support.Design.Widget;
using Newtonsoft.Json;
using DALRITRO.App2.Services;
using DALRITRO.App2.Droid.Renderers;
using Xamarin.Forms.Platform.Android.AppCompat;
using DALRITRO.App2.Helpers;
using DALRITRO.App2.Views;
using Java.Interop;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebResourceResponse = Android.Webkit.WebResourceResponse;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]

namespace DALRITRO.App2.Droid.Renderers
{
    public class HybridWebViewRenderer : Xamarin.Forms.Platform.Android.AppCompat.ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {
        private const string NativeFuncCall = "JsBridge.call";
        private const string NativeFunction =
            @"function Native(action, data){JsBridge.call(JSON.stringify({ a: action, d: data }));}";
        readonly Context _context;
        private readonly Android.App.Activity _currentActivity;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
            _currentActivity = CrossCurrentActivity.Current.Activity;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            var oldElement = e.OldElement;

            if (Control == null)
            {
#if DEBUG
                Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif

                var webView = new Android.Webkit.WebView(_context) { Id = Resource.Id.webView };
                webView.ClearCache(true);
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.AllowFileAccessFromFileURLs = true;
                webView.Settings.AllowUniversalAccessFromFileURLs = true;
                webView.Settings.AllowContentAccess = true;
                webView.Settings.DatabaseEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                webView.LayoutParameters = new Android.Widget.RelativeLayout.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.MatchParent);

                webView.SetDownloadListener(new CustomDownload());
                webView.Settings.JavaScriptCanOpenWindowsAutomatically = true;
                webView.Settings.SetGeolocationEnabled(true);
                webView.Settings.SetGeolocationDatabasePath("");

                webView.SetWebViewClient(new EcWebViewClient(this));
                webView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                webView.Settings.CacheMode = Android.Webkit.CacheModes.Default;
                SetBackgroundColor(Android.Graphics.Color.Transparent);

                var mainActivity = (MainActivity)CrossCurrentActivity.Current.Activity;
                var ecWebChromeClient = new EcWebChromeClient();
                webView.SetWebChromeClient(ecWebChromeClient);
                mainActivity.WebView = webView;
                mainActivity.EcWebChromeClient = ecWebChromeClient;

                CookieManager.Instance.SetAcceptThirdPartyCookies(webView, true);

                SetNativeControl(webView);
            }

            if (oldElement != null)
            {
                Control.RemoveJavascriptInterface("JsBridge");
                oldElement.Cleanup();
            }

            if (e.NewElement != null)
            {
                Control.AddJavascriptInterface(new JsBridge(this), "JsBridge");
                Control.LoadUrl(Element.Source);

                e.NewElement.GoBackRequested += (sender, args) => { Control.GoBack(); };
                e.NewElement.JavaScriptLoadRequested += (sender, args) => { InjectJs(args); };
                e.NewElement.ReloadPageRequested += (sender, args) => { Control.Reload(); };
            }
        }

        public void OnPageFinished()
        {
            // in case we detached web view, don't call a-head
            if (Element == null)
                return;

            // Inject authenticated status
            var cookies = CookieManager.Instance.GetCookie(Settings.AppUrl);
            if (!string.IsNullOrWhiteSpace(cookies))
            {
                var dict = cookies.Split(';').Select(x => x.Split(new[] { '=' }, 2)).GroupBy(x => x[0].Trim()).ToDictionary(x => x.Key, x => x.First().ElementAtOrDefault(1) ?? "");
                if (dict.TryGetValue("X-MachineName", out var value))
                {
                    Settings.ServerName = $"Server: {value}";
                }

                Element.IsAuthenticated = dict.ContainsKey(".SCFORMSAUTH");
            }

            InjectJs(NativeFunction);
            InjectJs(GetFuncScript());

            Element.OnLoadFinished(this, EventArgs.Empty);
        }

        public void OnErrorPrompt()
        {
            Element.OnError(this, EventArgs.Empty);
        }

        void InjectJs(string script)
        {
            Control.Post(() => Control?.LoadUrl("javascript: " + script));
        }

        string GetFuncScript()
        {
            var strBld = new StringBuilder();
            strBld.Append("NativeFuncs = [];");
            strBld.Append("function NativeFunc(action, data, callback){");
            strBld.Append("  var callbackIdx = NativeFuncs.push(callback) - 1;");
            strBld.Append(NativeFuncCall + "(JSON.stringify({ a: action, d: data, c: callbackIdx }));}");
            strBld.Append(" if (typeof(window.NativeFuncsReady) !== 'undefined') { ");
            strBld.Append("   window.NativeFuncsReady(); ");
            strBld.Append(" } ");

            strBld.Append(" console.log('NativeFunc') ");
            return strBld.ToString();
        }
    }
}
