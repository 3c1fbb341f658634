/*
 * Steers WebView navigation through the Forms element: each URL load is first offered to the
 * renderer's Navigating event, which may cancel it, and main-frame loads are then started again by
 * hand with a Referer header naming the current page. _isRedirecting suppresses page-finished
 * handling for a load this client started itself, until OnPageStarted resets it. Name-resolution
 * and disconnect errors trigger the renderer's error prompt, and every reported error is tracked
 * with App Center Crashes.
 */
using System;
using Android.Webkit;
using System.Collections.Generic;
using Android.Graphics;
using Exception = System.Exception;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using DALRITRO.App2.Droid.Renderers;
using DALRITRO.App2.Helpers;
using Android.Net.Http;

namespace DALRITRO.App2.Droid
{
    public class EcWebViewClient : WebViewClient
    {
        private bool _isRedirecting;
        
        /// <summary>
        /// A weak reference keeps the client from holding the renderer alive; each use goes through
        /// TryGetTarget and skips the renderer once it has been collected.
        /// </summary>
        public readonly WeakReference<HybridWebViewRenderer> WebHybrid;
        
        public EcWebViewClient(HybridWebViewRenderer webHybrid)
        {
            WebHybrid = new WeakReference<HybridWebViewRenderer>(webHybrid);
        }

        [System.Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            HybridWebViewRenderer webHybrid;
            if (WebHybrid != null && WebHybrid.TryGetTarget(out webHybrid))
            {
              var eventArgs = new NavigatingEventArgs(new Uri(url));
              webHybrid.Element.FireNavigatingEvent(this, eventArgs);
              if (eventArgs.Cancel) return true;
            }

            // Passing extra headers to LoadUrl lets the Referer name the page being left;
            // returning true stops the WebView's own load of the same URL.
            var headers = new Dictionary<string, string> {{"Referer", view.Url}};
            view.LoadUrl(url, headers);
       
            _isRedirecting = true;
            return true;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            HybridWebViewRenderer webHybrid;
            if (WebHybrid != null && WebHybrid.TryGetTarget(out webHybrid))
            {
              var eventArgs = new NavigatingEventArgs(new Uri(request.Url.ToString()));
              webHybrid.Element.FireNavigatingEvent(this, eventArgs);
              if (eventArgs.Cancel) return true;
            }
            // Subframe loads are left to the WebView itself.
            if (!request.IsForMainFrame) return false;

            var headers = new Dictionary<string, string> {{"Referer", view.Url}};
            view.LoadUrl(request.Url.ToString(), headers);            
            _isRedirecting = true;
            return true;
        }

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            // A started page ends the redirect phase, so the matching OnPageFinished is handled.
            _isRedirecting = false;
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            if (!_isRedirecting)
            {
                // Reveals the WebView view if the current layout has one, then tells the renderer
                // the page is done.
                if (CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.webView) != null)
                {
                    CrossCurrentActivity.Current.Activity.FindViewById(Resource.Id.webView).Visibility = Android.Views.ViewStates.Visible;
                }
                HybridWebViewRenderer webHybrid;
                if (WebHybrid != null && WebHybrid.TryGetTarget(out webHybrid))
                {
                    webHybrid.OnPageFinished();
                }
            }
        }
       
        public override void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error)
        {
            var exception = new Exception(error.Description);

            // Matches on the error description text; only these two trigger the renderer's offline
            // prompt, while every error is tracked below.
            if (error.Description == "net::ERR_NAME_NOT_RESOLVED" ||
                error.Description == "net::ERR_INTERNET_DISCONNECTED")
            {
                HybridWebViewRenderer webHybrid;
                if (WebHybrid != null && WebHybrid.TryGetTarget(out webHybrid))
                {
                    webHybrid.OnErrorPrompt();
                }
            }

            Crashes.TrackError(exception);
           
            base.OnReceivedError(view, request, error);
        }

        public override void OnReceivedSslError(WebView view, SslErrorHandler handler, SslError error)
        {
            base.OnReceivedSslError(view, handler, error);
        }
    }
}
