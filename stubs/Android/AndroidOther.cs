// Stand-in for the rest of Mono.Android and the Android support libraries that the app calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Internet = "android.permission.INTERNET";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string Camera = "android.permission.CAMERA";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }

    /// <summary>
    /// The platform's own resource ids.
    /// </summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
            public const int Text1 = 16908308;
        }

        public static class Layout
        {
            public const int SelectDialogItem = 17367057;
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Ids here are final when compiled, so there is nothing to update.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        P = 28
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This stub is fixed at BuildVersionCodes.P, while Android reports the device's own
            /// API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
        }
    }

    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Handset.PostDelayed(action, delayMillis);
            return true;
        }
    }

    public static class Environment
    {
        public const string DirectoryDownloads = "Download";
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color Transparent => new Color();

        public static Color Black => new Color { A = 255 };

        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Bitmap : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string _value;

        Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public string Scheme => _value.Contains(':') ? _value.Substring(0, _value.IndexOf(':')) : null;

        public string Host => System.Uri.TryCreate(_value, UriKind.Absolute, out var uri) && uri.Host != "" ? uri.Host : null;

        public override string ToString() => _value;
    }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Handset.Show("log", "D/" + tag + ": " + msg);
            return 0;
        }

        public static int Info(string tag, string msg)
        {
            Handset.Show("log", "I/" + tag + ": " + msg);
            return 0;
        }
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// The density is fixed here, while Android gives the density of the device's screen.
        /// </summary>
        public float Density => 2.75f;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}

namespace Android.Locations
{
    /// <summary>
    /// The stand-in's GPS is off.
    /// </summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public bool IsProviderEnabled(string provider) => false;
    }
}

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128,
        DrawsSystemBarBackgrounds = int.MinValue
    }

    public enum SoftInput
    {
        AdjustResize = 16
    }

    public class Window : Java.Lang.Object
    {
        public void AddFlags(WindowManagerFlags flags) => Handset.Show("window", "add flags " + flags);

        public void ClearFlags(WindowManagerFlags flags) => Handset.Show("window", "clear flags " + flags);

        public void SetSoftInputMode(SoftInput mode) => Handset.Show("window", "soft input " + mode);

        public void SetStatusBarColor(Color color) => Handset.Show("window", "status bar color " + color);
    }

    public class LayoutInflater : Java.Lang.Object
    {
    }

    /// <summary>
    /// A view made with an activity belongs to that activity's screen, where FindViewById finds it.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
            (context as Activity)?.Views.Add(this);
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        /// <summary>
        /// Does nothing in this stub, while Android sets the color as the view's background.
        /// </summary>
        public void SetBackgroundColor(Color color)
        {
        }

        public bool Post(Action action)
        {
            Handset.Post(action);
            return true;
        }

        /// <summary>
        /// ViewGroup does not override this, so unlike Android's ViewGroup it never searches its
        /// children.
        /// </summary>
        public View FindViewById(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;

            /// <summary>
            /// Width and height are dropped, while Android keeps them in the params' Width and
            /// Height fields.
            /// </summary>
            public LayoutParams(int width, int height)
            {
            }
        }
    }
}

namespace Android.Widget
{
    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class Toast : Java.Lang.Object
    {
        string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

        public void Show() => Handset.Show("toast", _text);
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public int CompoundDrawablePadding { get; set; }

        internal int StartDrawable { get; private set; }

        /// <summary>
        /// Only the start drawable is kept and top, end and bottom are ignored, while Android sets
        /// all four.
        /// </summary>
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom) => StartDrawable = start;
    }

    public interface IListAdapter
    {
        int Count { get; }

        View GetView(int position, View convertView, ViewGroup parent);
    }

    /// <summary>
    /// Each row is a TextView with the given id, showing the item's ToString().
    /// </summary>
    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        readonly Context _context;
        readonly int _textViewResourceId;
        readonly IList<T> _objects = new List<T>();

        public ArrayAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId) : this(context, 0, textViewResourceId, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId) : this(context, resource, textViewResourceId, new List<T>())
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : this(context, 0, textViewResourceId, objects)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            _context = context;
            _textViewResourceId = textViewResourceId;
            _objects = objects;
        }

        public int Count => _objects.Count;

        /// <summary>
        /// Always builds a new TextView and ignores both convertView and the resource layout that
        /// Android inflates. The text view id becomes the row's own Id.
        /// </summary>
        public virtual View GetView(int position, View convertView, ViewGroup parent) =>
            new TextView(_context) { Id = _textViewResourceId, Text = _objects[position].ToString() };
    }
}

namespace Android.Support.Design.Widget
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        string _text;
        string _action;

        public static Snackbar Make(View view, string text, int duration) => new Snackbar { _text = text };

        /// <summary>
        /// The click handler is never stored or called here, unlike Android, which runs it when the
        /// action is tapped.
        /// </summary>
        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            _action = text;
            return this;
        }

        public void Show() => Handset.Show("snackbar", _text + (_action == null ? "" : " [" + _action + "]"));
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            activity.RequestPermissions(permissions, requestCode);
    }
}

namespace Android.Support.V4.Content
{
    public static class FileProvider
    {
        static readonly Dictionary<string, string> Files = new Dictionary<string, string>();

        /// <summary>
        /// A content URI for a file under one of the paths that the provider's XML (from the manifest) names.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var provider = Handset.Manifest.Descendants("provider").Single(p => (string)p.Attribute(Handset.AndroidNs + "authorities") == authority);
            // Only files-path roots are read, while Android's FileProvider also accepts
            // cache-path, external-path and other root kinds.
            var paths = Handset.LoadXml((string)provider.Element("meta-data").Attribute(Handset.AndroidNs + "resource"));
            foreach (var path in paths.Root.Elements("files-path"))
            {
                var folder = System.IO.Path.Combine(context.FilesDir.AbsolutePath, (string)path.Attribute("path"));
                if (file.AbsolutePath.StartsWith(folder))
                {
                    var uri = "content://" + authority + "/" + (string)path.Attribute("name") + "/" + file.AbsolutePath.Substring(folder.Length).TrimStart('/');
                    Files[uri] = file.AbsolutePath;
                    return Android.Net.Uri.Parse(uri);
                }
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }

        internal static string FileOf(Android.Net.Uri uri) => Files[uri.ToString()];
    }
}
