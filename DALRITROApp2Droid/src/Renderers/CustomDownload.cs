/*
 * Starts web view downloads through the system download manager and saves each file under the
 * public Downloads folder, named from the URL, content disposition and MIME type. Before queueing,
 * it reads the cookies for the app's base URL and sends the auth cookie only to URLs on that same
 * host and scheme. Storage permission is checked twice: the first check offers a request, the
 * second decides whether to enqueue or report refusal.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Webkit;
using Plugin.CurrentActivity;
using DALRITRO.App2.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace DALRITRO.App2.Droid.Renderers
{
    public class CustomDownload : Java.Lang.Object, IDownloadListener
    {
        private readonly Android.App.Activity _currentActivity;
        public CustomDownload()
        {
            // The activity current at construction is kept, and every later view lookup,
            // permission check and snackbar uses it.
            _currentActivity = CrossCurrentActivity.Current.Activity;
        }
        public void OnDownloadStart(string url, string userAgent, string contentDisposition, string mimetype, long contentLength)
        {
            var view = _currentActivity.FindViewById(Android.Resource.Id.Content);

            // This only offers a permission request; its answer arrives later, so this download
            // goes ahead only if permission is already granted at the second check.
            if (_currentActivity.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
            {
                Snackbar.Make(view, "Behöver tillåtelse att ladda ned", Snackbar.LengthIndefinite).SetAction("Tillåt", (v) =>
                {
                    _currentActivity.RequestPermissions(new string[] { Android.Manifest.Permission.WriteExternalStorage }, 0);
                }).Show();
            }

            var downloadUri = Uri.Parse(url);
            var request = new DownloadManager.Request(downloadUri);
            //create a download request
            request.SetMimeType(mimetype);

            var cookies = CookieManager.Instance.GetCookie(Settings.AppUrl);
            var dict = new Dictionary<string, string>();
            if (!string.IsNullOrWhiteSpace(cookies))
            {
                // Splits on ';' and then on the first '=' only, so "a=1; .SCFORMSAUTH=v=; b" gives
                // a→"1", .SCFORMSAUTH→"v=", b→"". Keys are trimmed, and for a duplicate key the
                // first value wins.
                dict = cookies.Split(';').Select(x => x.Split(new[] { '=' }, 2)).GroupBy(x => x[0].Trim()).ToDictionary(x => x.Key, x => x.First().ElementAtOrDefault(1) ?? "");
            }

            string authCookieValue = "";
            if (dict.ContainsKey(".SCFORMSAUTH")) 
            {
                authCookieValue = dict[".SCFORMSAUTH"];
            }

            if (IsAppUrl(downloadUri))
            {
                // The header goes only to URLs on the app's host and scheme, so other hosts never
                // get the auth cookie; if that cookie is absent, the header is still sent with an
                // empty value.
                request.AddRequestHeader ("cookie", " .SCFORMSAUTH=" + authCookieValue ); 
            }
            request.AddRequestHeader("User-Agent", userAgent);

            request.SetDescription("Laddar ned");
            request.SetTitle(URLUtil.GuessFileName(url, contentDisposition, mimetype));
            request.AllowScanningByMediaScanner();
            request.SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            // The same guessed file name serves as both the notification title and the saved file
            // name.
            request.SetDestinationInExternalPublicDir(Environment.DirectoryDownloads, URLUtil.GuessFileName(url, contentDisposition, mimetype));

            //get download service and enqueue file
            if (_currentActivity.CheckSelfPermission(Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
            {
                var manager = (DownloadManager)Android.App.Application.Context.GetSystemService(Context.DownloadService);
                try
                {
                    // Any exception from queueing is caught and shown as a failed download instead
                    // of propagating.
                    manager.Enqueue(request);
                }
                catch
                {
                    Snackbar.Make(view, "Nedladdningen misslyckades", Snackbar.LengthLong).Show();
                }
            }
            else
            {
                Snackbar.Make(view, "Behörigheter för nedladdning nekade", Snackbar.LengthLong).Show();
            }
        }

        private static bool IsAppUrl(Uri target)
        {
            if (target == null || string.IsNullOrWhiteSpace(Settings.AppUrl))
                return false;
            var app = Uri.Parse(Settings.AppUrl);
            // True only when the target has a host and both host and scheme equal those of
            // Settings.AppUrl, ignoring case; a null target or a blank AppUrl gives false.
            return !string.IsNullOrEmpty(target.Host)
                && string.Equals(target.Host, app.Host, System.StringComparison.OrdinalIgnoreCase)
                && string.Equals(target.Scheme, app.Scheme, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
