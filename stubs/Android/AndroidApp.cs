// Stand-in for Mono.Android's Android.App, Android.Content and Android.Preferences: the members the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Stubs;
using Uri = Android.Net.Uri;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    public class Application : Context
    {
        static Application _context;

        public static Context Context => _context ?? (_context = new Application());

        public override Context ApplicationContext => this;
    }

    public class Activity : Context
    {
        internal readonly List<View> Views = new List<View>();

        public Activity()
        {
            new View(this) { Id = Android.Resource.Id.Content };
            FragmentManager = new FragmentManager(this);
        }

        public Window Window { get; } = new Window();

        public FragmentManager FragmentManager { get; }

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected internal virtual void OnStart()
        {
        }

        protected internal virtual void OnResume()
        {
        }

        protected internal virtual void OnPause()
        {
        }

        protected internal virtual void OnDestroy()
        {
        }

        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// The resource id is ignored in this stub, while Android applies that theme to the
        /// activity.
        /// </summary>
        public void SetTheme(int resid)
        {
        }

        public View FindViewById(int id) => Views.LastOrDefault(v => v.Id == id);

        /// <summary>
        /// This stub only shows the intent, while Android starts the activity that the intent
        /// resolves to.
        /// </summary>
        public void StartActivity(Intent intent)
        {
            Handset.Show("intent", intent.ToString());
        }

        /// <summary>
        /// Nothing is launched here, unlike Android, which starts the activity and later calls
        /// OnActivityResult with its result.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Handset.Show("intent", intent + " for result " + requestCode);
            Handset.PendingResult = (this, requestCode, intent);
        }

        /// <summary>
        /// The request is only shown, while Android asks the person and then calls the activity's
        /// OnRequestPermissionsResult, which this stub never does.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            Handset.Show("permissions", "asked " + string.Join(", ", permissions) + " (request " + requestCode + ")");
        }

        /// <summary>
        /// As Android does, after the current callback: this instance is destroyed and a new one started.
        /// </summary>
        public void Recreate()
        {
            Handset.Post(() =>
            {
                Destroy();
                Handset.Launch(GetType());
            });
        }

        public void Finish()
        {
            Handset.Show("activity", "finish " + GetType().Name);
            // This stub destroys the activity at once, whereas Android's Finish returns first and
            // runs the pause and destroy callbacks later.
            Destroy();
        }

        internal void Destroy()
        {
            if (!Handset.Activities.Remove(this))
                return;
            // Android also calls OnStop between OnPause and OnDestroy, but this stub has no
            // OnStop.
            OnPause();
            OnDestroy();
            foreach (var view in Views)
                view.Dispose();
            Handset.Show("activity", "destroyed " + GetType().Name);
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        public event EventHandler CancelEvent;

        public class Builder : Java.Lang.Object
        {
            bool _cancelable = true;
            AlertDialog _dialog;
            string _title;
            string _message;
            IEnumerable<string> _items = new string[0];
            EventHandler<DialogClickEventArgs> _itemHandler;
            (string Text, EventHandler<DialogClickEventArgs> Handler) _positive;
            (string Text, EventHandler<DialogClickEventArgs> Handler) _negative;

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(Handset.GetString(titleId));

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                _items = items;
                _itemHandler = handler;
                return this;
            }

            /// <summary>
            /// Each row shows what the adapter's view for it holds: its text and its start icon.
            /// </summary>
            public Builder SetAdapter(IListAdapter adapter, EventHandler<DialogClickEventArgs> handler)
            {
                _items = Enumerable.Range(0, adapter.Count).Select(i => adapter.GetView(i, null, null)).Cast<TextView>()
                    .Select(v => v.Text + (v.StartDrawable == 0 ? "" : " (" + Handset.ResourceOf(v.StartDrawable) + ")"));
                _itemHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _positive = (text, handler);
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _negative = (text, handler);
                return this;
            }

            public Builder SetCancelable(bool cancelable)
            {
                _cancelable = cancelable;
                return this;
            }

            public AlertDialog Show()
            {
                var items = _items.Select((item, i) => i + ": " + item);
                var buttons = new[] { ("yes", _positive.Text), ("no", _negative.Text) }.Where(b => b.Item2 != null).Select(b => b.Item1 + ": " + b.Item2);
                Handset.Show("dialog", string.Join(" | ", new[] { _title, _message }.Concat(items).Concat(buttons).Where(s => s != null)));
                Handset.Dialog = this;
                return _dialog = new AlertDialog();
            }

            /// <summary>
            /// The back key: a cancelable dialog closes and says so; any other stays on screen.
            /// </summary>
            internal bool Cancel()
            {
                if (!_cancelable)
                    return false;
                Handset.Show("dialog", "cancelled");
                _dialog.CancelEvent?.Invoke(_dialog, EventArgs.Empty);
                return true;
            }

            /// <summary>
            /// The person's answer: yes, no or an item's number.
            /// </summary>
            internal void Choose(string answer)
            {
                // Handlers get the Builder as sender here, whereas Android passes the dialog.
                if (answer == "yes")
                    _positive.Handler?.Invoke(this, new DialogClickEventArgs(-1));
                else if (answer == "no")
                    _negative.Handler?.Invoke(this, new DialogClickEventArgs(-2));
                else
                    _itemHandler?.Invoke(this, new DialogClickEventArgs(int.Parse(answer)));
            }
        }
    }

    public class Fragment : Java.Lang.Object
    {
        public Context Context { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity _activity;
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        internal FragmentManager(Activity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        internal void Replace(Fragment fragment)
        {
            Fragments.Clear();
            Fragments.Add(fragment);
            fragment.Context = _activity;
            fragment.OnCreate(null);
            fragment.OnCreateView(new LayoutInflater(), null, null);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Fragment> _added = new List<Fragment>();

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// The container id is ignored, while Android puts the fragment's view into that container.
        /// The manager here keeps only the last fragment committed.
        /// </summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _added.Add(fragment);
            return this;
        }

        /// <summary>
        /// Runs each fragment's OnCreate and OnCreateView at once and returns 0, whereas Android
        /// schedules the commit and returns a back-stack id or a negative number.
        /// </summary>
        public int Commit()
        {
            _added.ForEach(_manager.Replace);
            return 0;
        }
    }

    public enum DownloadVisibility
    {
        Visible = 0,
        VisibleNotifyCompleted = 1
    }

    /// <summary>
    /// Enqueued requests are shown; nothing is fetched, as the stand-in has no network.
    /// </summary>
    public class DownloadManager : Java.Lang.Object
    {
        long _lastId;

        public long Enqueue(Request request)
        {
            Handset.Show("download", "enqueued " + request);
            return ++_lastId;
        }

        public class Request : Java.Lang.Object
        {
            readonly Uri _uri;
            readonly List<string> _headers = new List<string>();
            string _mimeType;
            string _title;
            string _destination;

            public Request(Uri uri)
            {
                _uri = uri;
            }

            public Request SetMimeType(string mimeType)
            {
                _mimeType = mimeType;
                return this;
            }

            public Request AddRequestHeader(string header, string value)
            {
                _headers.Add(header + ": " + value);
                return this;
            }

            /// <summary>
            /// The description is dropped and left out of ToString, while Android shows it in the
            /// download's notification.
            /// </summary>
            public Request SetDescription(string description) => this;

            public Request SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public void AllowScanningByMediaScanner()
            {
            }

            public Request SetNotificationVisibility(DownloadVisibility visibility) => this;

            public Request SetDestinationInExternalPublicDir(string dirType, string subPath)
            {
                _destination = dirType + "/" + subPath;
                return this;
            }

            public override string ToString() =>
                _title + " (" + _mimeType + ") from " + _uri + " to " + _destination + "; headers: " + string.Join("; ", _headers);
        }
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LocationService = "location";
        public const string DownloadService = "download";
        public const string ClipboardService = "clipboard";

        static readonly Dictionary<string, Java.Lang.Object> Services = new Dictionary<string, Java.Lang.Object>
        {
            [LocationService] = new LocationManager(),
            [DownloadService] = new Android.App.DownloadManager(),
            [ClipboardService] = new ClipboardManager()
        };

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public string PackageName => (string)Handset.Manifest.Root.Attribute("package");

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File FilesDir
        {
            get
            {
                var folder = new Java.IO.File(Path.Combine(AppData.Folder, "files"));
                folder.Mkdirs();
                return folder;
            }
        }

        public Permission CheckSelfPermission(string permission) =>
            Handset.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>
        /// An unknown name throws KeyNotFoundException here, while Android returns null.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => Services[name];
    }

    public class ContentResolver : Java.Lang.Object
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionChooser = "android.intent.action.CHOOSER";

        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Uri uri) : this(action)
        {
            Data = uri;
        }

        public string Action { get; }

        public Uri Data { get; set; }

        public ClipData ClipData { get; set; }

        string _type;

        /// <summary>
        /// The flags are ignored and not kept on the intent, while Android stores them and applies
        /// them when the intent is started.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, Java.Lang.Object value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent SetType(string type)
        {
            _type = type;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser).PutExtra("android.intent.extra.INTENT", target);
            chooser.Extras["android.intent.extra.TITLE"] = title;
            return chooser;
        }

        public override string ToString() =>
            string.Join(" ", new object[] { Action, Data, _type }.Where(x => x != null)
                .Concat(Extras.Select(e => "{" + e.Key + "=" + e.Value + "}")));
    }

    public class ClipData : Java.Lang.Object
    {
        string _label;
        string _text;

        /// <summary>
        /// The resolver is unused here, while Android uses it to look up the URI's MIME types for
        /// the clip.
        /// </summary>
        public static ClipData NewUri(ContentResolver resolver, string label, Uri uri) => new ClipData { _label = label, _text = uri.ToString() };

        public static ClipData NewPlainText(string label, string text) => new ClipData { _label = label, _text = text };

        public override string ToString() => _label + ": " + _text;
    }

    public class ClipboardManager : Java.Lang.Object
    {
        ClipData _primaryClip;

        public ClipData PrimaryClip
        {
            get => _primaryClip;
            set
            {
                _primaryClip = value;
                Handset.Show("clipboard", value.ToString());
            }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>
        /// Read from the app's AndroidManifest.xml.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags) =>
            new PackageInfo { VersionName = (string)Handset.Manifest.Root.Attribute(Handset.AndroidNs + "versionName") };
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Preferences
{
    public class Preference : Java.Lang.Object
    {
        public string Key { get; internal set; }

        public string Title { get; internal set; }

        public string Summary { get; set; }

        public event EventHandler<PreferenceClickEventArgs> PreferenceClick;

        internal void PerformClick() => PreferenceClick?.Invoke(this, new PreferenceClickEventArgs());

        public class PreferenceClickEventArgs : EventArgs
        {
        }
    }

    public class PreferenceFragment : Android.App.Fragment
    {
        readonly List<Preference> _preferences = new List<Preference>();

        /// <summary>
        /// Every element of the XML resource with an android:key becomes a preference.
        /// </summary>
        public void AddPreferencesFromResource(int preferencesResId)
        {
            foreach (var element in Handset.LoadXml(preferencesResId).Descendants().Where(e => e.Attribute(Handset.AndroidNs + "key") != null))
            {
                _preferences.Add(new Preference
                {
                    Key = (string)element.Attribute(Handset.AndroidNs + "key"),
                    Title = Handset.Text((string)element.Attribute(Handset.AndroidNs + "title")),
                    Summary = Handset.Text((string)element.Attribute(Handset.AndroidNs + "summary"))
                });
            }
        }

        public Preference FindPreference(string key) => _preferences.FirstOrDefault(p => p.Key == key);

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Handset.Show("screen", string.Join(" | ", _preferences.Select(p => p.Title + ": " + p.Summary)));
            return new View(Context);
        }
    }
}
