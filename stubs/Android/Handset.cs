// Stand-in for the phone itself: it prints, one line each, what a person would see or the device
// would do, runs the app's main looper, keeps the granted permissions, finds the app's resources,
// and delivers the launcher's events (one a line, see README) to the app.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Support.V4.Content;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;
using Uri = Android.Net.Uri;

namespace Android
{
    public static class Handset
    {
        static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        static readonly object Gate = new object();
        static int _pending;
        static int _delivered;
        static int _settled;
        static bool _quitting;
        static Thread _mainThread;
        static Assembly _app;

        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static AlertDialog.Builder Dialog;
        internal static (Activity Activity, int RequestCode, Intent Intent)? PendingResult;

        public static void Show(string what, string text)
        {
            lock (Gate)
                Console.WriteLine("[" + what + "] " + text);
        }

        internal static bool IsMainThread => Thread.CurrentThread == _mainThread;

        internal static void Post(Action action) => Queue.Add(action);

        internal static void PostDelayed(Action action, long delayMillis)
        {
            lock (Gate)
                _pending++;
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ =>
            {
                lock (Gate)
                {
                    _pending--;
                    Queue.Add(action);
                }
            });
        }

        /// <summary>
        /// Starts the app's activity marked MainLauncher, then delivers each line of input as an event
        /// until "quit" or the end of input, and the delayed work left. As a person would, it waits
        /// for the screen to settle (no work left to run now) before the next event. Returns the exit code.
        /// </summary>
        public static int Run(Assembly app, TextReader input)
        {
            _mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperContext());
            var main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Post(() => Launch(main));
            new Thread(() =>
            {
                string line;
                var count = 0;
                while ((line = input.ReadLine()?.Trim()) != null && line != "quit")
                {
                    var e = line;
                    if (e == "")
                        continue;
                    Post(() => Deliver(e));
                    count++;
                    lock (Gate)
                        while (_settled < count)
                            Monitor.Wait(Gate);
                }
                Post(() => _quitting = true);
            }) { IsBackground = true }.Start();

            foreach (var action in Queue.GetConsumingEnumerable())
            {
                action();
                lock (Gate)
                {
                    if (Queue.Count > 0)
                        continue;
                    _settled = _delivered;
                    Monitor.PulseAll(Gate);
                    if (_quitting && _pending == 0)
                        break;
                }
            }
            foreach (var activity in Enumerable.Reverse(Activities.ToList()))
                activity.Destroy();
            return 0;
        }

        /// <summary>
        /// Starts an activity as Android does: OnCreate, OnStart, OnResume.
        /// </summary>
        public static Activity Launch(Type type)
        {
            _app = _app ?? type.Assembly;
            var activity = (Activity)Activator.CreateInstance(type);
            // The activity already in front gets no OnPause or OnStop here, unlike Android, which
            // pauses it before the new one starts.
            Activities.Add(activity);
            Show("activity", "start " + type.Name);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            return activity;
        }

        static readonly string[] PageEvents = { "page", "cookie", "link", "error", "js", "console", "download", "file", "permission", "geolocation" };

        static void Deliver(string line)
        {
            _delivered++;
            var words = line.Split(' ', 2);
            var argument = words.Length > 1 ? words[1] : "";
            var activity = Activities.Last();
            // The page goes on loading and calling the app while another activity is in front.
            var webView = Activities.SelectMany(a => a.Views.OfType<WebView>()).LastOrDefault();
            if (webView == null && PageEvents.Contains(words[0]))
            {
                Show("device", "no web page for: " + line);
                return;
            }
            switch (words[0])
            {
                case "page":
                    webView.WebViewClient.OnPageFinished(webView, webView.Url);
                    break;
                case "cookie":
                    CookieManager.Instance.SetCookie(webView.Url, argument);
                    break;
                case "link":
                    if (!webView.WebViewClient.ShouldOverrideUrlLoading(webView, new WebResourceRequest(argument)))
                        webView.LoadUrl(argument);
                    break;
                case "error":
                    webView.WebViewClient.OnReceivedError(webView, new WebResourceRequest(webView.Url), new WebResourceError(argument));
                    break;
                case "js":
                    webView.CallFromPage("JsBridge", "call", argument);
                    break;
                case "console":
                    webView.WebChromeClient.OnConsoleMessage(new ConsoleMessage(argument, webView.Url, 1));
                    break;
                case "download":
                    var download = argument.Split(' ');
                    webView.DownloadListener.OnDownloadStart(download[0], webView.Settings.UserAgentString, null, download.ElementAtOrDefault(1), 0);
                    break;
                case "file":
                    webView.WebChromeClient.OnShowFileChooser(webView, new FileChooserCallback(), null);
                    break;
                case "permission":
                    var origin = Uri.Parse(new System.Uri(webView.Url).GetLeftPart(UriPartial.Authority));
                    webView.WebChromeClient.OnPermissionRequest(new PermissionRequest(origin, argument.Split(' ')));
                    break;
                case "geolocation":
                    webView.WebChromeClient.OnGeolocationPermissionsShowPrompt(argument, new GeolocationCallback());
                    break;
                case "result":
                    if (PendingResult == null)
                        Show("device", "no activity waiting for a result for: " + line);
                    else
                        DeliverResult(argument.Split(' '));
                    break;
                case "grant":
                    Granted.Add(argument);
                    Show("permissions", "granted " + argument);
                    break;
                case "choose":
                    var dialog = Dialog;
                    Dialog = null;
                    if (dialog == null)
                        Show("device", "no dialog in front for: " + line);
                    else
                        dialog.Choose(argument);
                    break;
                case "tap":
                    FormsAppCompatActivity.Tap(argument);
                    break;
                case "back":
                    if (Dialog == null)
                        activity.OnBackPressed();
                    else if (Dialog.Cancel())
                        Dialog = null;
                    break;
                case "pause":
                    // Only OnPause is called, whereas Android follows a move to the background
                    // with OnStop.
                    activity.OnPause();
                    break;
                case "resume":
                    activity.OnResume();
                    break;
                case "start":
                    var started = _app.GetTypes().SingleOrDefault(t => t.Name == argument && typeof(Activity).IsAssignableFrom(t));
                    if (started == null)
                        Show("device", "unknown activity: " + argument);
                    else
                        Launch(started);
                    break;
                case "preference":
                    var preference = activity.FragmentManager.Fragments.OfType<Preferences.PreferenceFragment>().SingleOrDefault()?.FindPreference(argument);
                    if (preference == null)
                        Show("device", "no preference in front for: " + line);
                    else
                        preference.PerformClick();
                    break;
                default:
                    Show("device", "unknown event: " + line);
                    break;
            }
        }

        /// <summary>
        /// Answers the activity last started for a result. A camera asked for a picture writes one to its output.
        /// </summary>
        static void DeliverResult(string[] words)
        {
            var (activity, requestCode, intent) = PendingResult.Value;
            PendingResult = null;
            var ok = words[0] == "ok";
            if (ok && intent.Action == MediaStore.ActionImageCapture && intent.Extras.TryGetValue(MediaStore.ExtraOutput, out var output))
                File.WriteAllBytes(FileProvider.FileOf((Uri)output), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            activity.OnActivityResult(requestCode, ok ? Result.Ok : Result.Canceled, new Intent { Data = words.Length > 1 ? Uri.Parse(words[1]) : null });
        }

        class FileChooserCallback : IValueCallback
        {
            public void OnReceiveValue(object value) =>
                Show("webview", "file chooser got " + (value is Uri[] uris ? string.Join(", ", uris.Select(u => u.ToString())) : "null"));
        }

        class GeolocationCallback : GeolocationPermissions.ICallback
        {
            public void Invoke(string origin, bool allow, bool retain) =>
                Show("geolocation", origin + " allow=" + allow + " retain=" + retain);
        }

        class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Handset.Post(() => d(state));
        }

        static string Folder => AppContext.BaseDirectory;

        internal static XDocument Manifest => XDocument.Load(Path.Combine(Folder, "Properties", "AndroidManifest.xml"));

        /// <summary>
        /// "type/name" of an id, through the app's Resource class.
        /// </summary>
        internal static string ResourceOf(int id)
        {
            var resource = _app.GetTypes().Single(t => t.Name == "Resource" && !t.IsNested);
            return resource.GetNestedTypes()
                .SelectMany(type => type.GetFields().Where(f => f.IsLiteral && (int)f.GetRawConstantValue() == id).Select(f => type.Name.ToLower() + "/" + f.Name))
                .FirstOrDefault() ?? throw new ArgumentException("Resource ID #0x" + id.ToString("x"));
        }

        internal static XDocument LoadXml(int id) => LoadXml("@" + ResourceOf(id));

        /// <summary>
        /// The file of a reference such as @xml/preferences under the app's Resources folder.
        /// </summary>
        internal static XDocument LoadXml(string reference) =>
            XDocument.Load(Directory.GetFiles(Path.Combine(Folder, "Resources", reference.Substring(1).Split('/')[0]), reference.Split('/')[1] + ".*").Single());

        internal static string GetString(int id) => Text("@" + ResourceOf(id));

        /// <summary>
        /// A @string/name reference's value from values/strings.xml; any other text as it is.
        /// </summary>
        internal static string Text(string value)
        {
            if (value == null || !value.StartsWith("@string/"))
                return value;
            var strings = XDocument.Load(Path.Combine(Folder, "Resources", "values", "strings.xml"));
            return strings.Root.Elements("string").Single(s => (string)s.Attribute("name") == value.Substring(8)).Value;
        }
    }
}
