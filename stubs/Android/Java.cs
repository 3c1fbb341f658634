// Stand-in for the Java side of Mono.Android: the members the app calls.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public static class JavaSystem
    {
        public static void Exit(int status)
        {
            // Unlike Java's System.exit, this also prints an exit line before ending the process.
            Android.Handset.Show("app", "exit " + status);
            System.Environment.Exit(status);
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        public bool Mkdirs()
        {
            Directory.CreateDirectory(AbsolutePath);
            // Always true here, and a failure throws; Java's mkdirs returns false when the folder
            // already exists or cannot be made.
            return true;
        }

        /// <summary>
        /// Deletes a file or an empty folder, as Java does.
        /// </summary>
        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath))
                System.IO.File.Delete(AbsolutePath);
            else if (Directory.Exists(AbsolutePath) && !Directory.EnumerateFileSystemEntries(AbsolutePath).Any())
                Directory.Delete(AbsolutePath);
            else
                return false;
            return true;
        }
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        internal readonly DateTime Value = DateTime.UtcNow;
    }

    public class Locale : Java.Lang.Object
    {
        public static readonly Locale Us = new Locale { Culture = CultureInfo.GetCultureInfo("en-US") };

        internal CultureInfo Culture;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace Android.Icu.Text
{
    /// <summary>
    /// Formats with a Java date pattern (E, d, M, y, H, k, m, s) in the device's time zone, UTC, or the one set.
    /// </summary>
    public class SimpleDateFormat : Java.Lang.Object
    {
        readonly string _pattern;
        readonly CultureInfo _culture;

        public SimpleDateFormat(string pattern, Java.Util.Locale locale)
        {
            _pattern = pattern;
            _culture = locale.Culture;
        }

        /// <summary>
        /// Defaults to UTC, unlike ICU, which starts with the device's default time zone.
        /// </summary>
        public Android.Icu.Util.TimeZone TimeZone { get; set; } = Android.Icu.Util.TimeZone.GetTimeZone("UTC");

        public string Format(Java.Util.Date date)
        {
            var value = TimeZoneInfo.ConvertTimeFromUtc(date.Value, TimeZone.Zone);
            // Only these letters are formatted; other letters are copied unchanged and quoted text
            // is not kept literal, unlike ICU.
            return Regex.Replace(_pattern, "([A-Za-z])\\1*", m =>
            {
                var n = m.Length;
                switch (m.Value[0])
                {
                    case 'E': return value.ToString(n > 3 ? "dddd" : "ddd", _culture);
                    case 'M': return n > 2 ? value.ToString(n > 3 ? "MMMM" : "MMM", _culture) : value.Month.ToString(new string('0', n));
                    case 'y': return n == 2 ? value.ToString("yy") : value.Year.ToString(new string('0', n));
                    case 'd': return value.Day.ToString(new string('0', n));
                    case 'H': return value.Hour.ToString(new string('0', n));
                    case 'k': return (value.Hour == 0 ? 24 : value.Hour).ToString(new string('0', n));
                    case 'm': return value.Minute.ToString(new string('0', n));
                    case 's': return value.Second.ToString(new string('0', n));
                    default: return m.Value;
                }
            });
        }
    }
}

namespace Android.Icu.Util
{
    public class TimeZone : Java.Lang.Object
    {
        internal TimeZoneInfo Zone;

        /// <summary>
        /// An unknown id throws here, unlike ICU, which returns its unknown zone.
        /// </summary>
        public static TimeZone GetTimeZone(string id) => new TimeZone { Zone = TimeZoneInfo.FindSystemTimeZoneById(id) };
    }
}
