using System;

using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DALRITRO.App2.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Aktuella inställningar i klienten.
        /// </summary>
        const string SettingsKey = "settings_key";

        static readonly string SettingsDefault = string.Empty;

        /// <summary>
        /// Address of the web app the app shows.
        /// </summary>
        const string AppUrlKey = "app_url_key";

        static readonly string AppUrlDefault = "https://www.studentportal.example/?app=1";

        /// <summary>
        /// Determines if the settings say to keep the screen on.
        /// </summary>
        const string KeepScreenOnKey = "keep_screen_on_key";

        static readonly bool KeepScreenOnDefault = true;

        /// <summary>
        /// Automatisk inlogging tillåten
        /// </summary>
        const string AllowAutoLogonKey = "allow_auto_logon_key";

        static readonly bool AllowAutoLogonDefault = true;

        /// <summary>
        /// AppId is unique ID that will be passed along with native device.
        /// </summary>
        const string AppIdKey = "app_id_key";

        static readonly string AppIdDefault = null;

        /// <summary>
        /// AppPassword is the saved password that is sent with native device.
        /// </summary>
        const string AppPasswordKey = "app_password_key";

        static readonly string AppPasswordDefault = null;

        /// <summary>
        /// AppVersion is latest upgraded version if one exist.
        /// </summary>
        const string AppVersionKey = "app_version_key";

        /// <summary>
        /// Returned until a version has been stored.
        /// </summary>
        static readonly string AppVersionDefault = "0.0.0.0";

        static readonly string AppLogKey = "app_log_key";

        static readonly string AppLogDefault = "";

        static readonly string AppSecretKey = "app_secret_key";

        static readonly string AppSecretDefault = "";

        /// <summary>
        /// The key AppSecret is encrypted with, made at random on its first use, so each install has its own.
        /// </summary>
        const string AppSecretPasswordKey = "app_secret_password_key";

        static readonly string ServerNameKey = "server_name";

        /// <summary>
        /// A single space, so an unset server name reads as non-empty.
        /// </summary>
        static readonly string ServerNameDefault = " ";

        /// <summary>
        /// Runs once per process, before the first access to any member. AppId therefore already
        /// holds an id when it is first read, and the log starts empty in each run.
        /// </summary>
        static Settings()
        {
            // A missing or empty id is replaced, and any other stored value is kept across runs.
            if (string.IsNullOrEmpty(AppSettings.GetValueOrDefault(AppIdKey, null)))
            {
                var newValue = Guid.NewGuid();
                Console.WriteLine("Create new appId: {0}", newValue);
                // Format "N" gives 32 hex digits with no hyphens.
                AppSettings.AddOrUpdateValue(AppIdKey, newValue.ToString("N"));
            }
            else
                Console.WriteLine("Existing appId: {0}", AppSettings.GetValueOrDefault(AppIdKey, null));
            // Clears the log on every start, not only the first, so AppLog holds only entries
            // written during the current run.
            AppSettings.AddOrUpdateValue(AppLogKey, "");
        }

        /// <summary>
        /// Looked up on every access. Yields null where the settings plugin is not supported on the
        /// platform.
        /// </summary>
        static ISettings AppSettings
        {
            get
            {
                if (CrossSettings.IsSupported)
                    return CrossSettings.Current;

                return null;
            }
        }

        public static string GeneralSettings
        {
            get { return AppSettings.GetValueOrDefault(SettingsKey, SettingsDefault); }
            set { AppSettings.AddOrUpdateValue(SettingsKey, value); }
        }

        public static string AppUrl
        {
            get { return AppSettings.GetValueOrDefault(AppUrlKey, AppUrlDefault); }
            set { AppSettings.AddOrUpdateValue(AppUrlKey, value); }
        }

        public static bool KeepScreenOn
        {
            get { return AppSettings.GetValueOrDefault(KeepScreenOnKey, KeepScreenOnDefault); }
            set { AppSettings.AddOrUpdateValue(KeepScreenOnKey, value); }
        }

        public static bool AllowAutoLogon
        {
            get { return AppSettings.GetValueOrDefault(AllowAutoLogonKey, AllowAutoLogonDefault); }
            set { AppSettings.AddOrUpdateValue(AllowAutoLogonKey, value); }
        }

        /// <summary>
        /// AppId is unique ID that will be passed along with native device.
        /// </summary>
        public static string AppId
        {
            get { return AppSettings.GetValueOrDefault(AppIdKey, AppIdDefault); }
            set { AppSettings.AddOrUpdateValue(AppIdKey, value); }
        }

        public static string AppPassword
        {
            get { return AppSettings.GetValueOrDefault(AppPasswordKey, AppPasswordDefault); }
            set { AppSettings.AddOrUpdateValue(AppPasswordKey, value); }
        }

        public static string AppVersion
        {
            get { return AppSettings.GetValueOrDefault(AppVersionKey, AppVersionDefault); }
            set { AppSettings.AddOrUpdateValue(AppVersionKey, value); }
        }

        public static string AppLog
        {
            get { return AppSettings.GetValueOrDefault(AppLogKey, AppLogDefault); }
            set { AppSettings.AddOrUpdateValue(AppLogKey, value); }
        }

        public static string AppSecret
        {
            get { return AppSettings.GetValueOrDefault(AppSecretKey, AppSecretDefault); }
            set { AppSettings.AddOrUpdateValue(AppSecretKey, value); }
        }

        public static string AppSecretPassword
        {
            get { return AppSettings.GetValueOrDefault(AppSecretPasswordKey, null); }
            set { AppSettings.AddOrUpdateValue(AppSecretPasswordKey, value); }
        }

        public static string ServerName
        {
            get { return AppSettings.GetValueOrDefault(ServerNameKey, ServerNameDefault); }
            set { AppSettings.AddOrUpdateValue(ServerNameKey, value); }
        }
    }
}
