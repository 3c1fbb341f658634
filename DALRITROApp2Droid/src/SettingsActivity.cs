/*
 * Hosts the settings screen. The activity applies a theme and places a preference fragment in its
 * content view. The fragment loads the preference layout and fills in summaries from Settings. The
 * access ID entry opens a one-item dialog that copies the ID to the clipboard, and the version
 * entry only shows the stored version.
 */
using System;

using Android.App;
using Android.Widget;
using Android.OS;
using Android.Preferences;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using DALRITRO.App2.Droid.Helpers;
using Item = DALRITRO.App2.Droid.Helpers.Item;
using DALRITRO.App2.Helpers;

namespace DALRITRO.App2.Droid
{
	[Activity(Label = "Inställningar")]
	public class SettingsActivity : Activity
	{
		
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The theme is set after base.OnCreate and before the fragment is attached.
			SetTheme(16974143);
			// Replaces whatever is in the activity's root content view with the preference
			// fragment.
			FragmentManager.BeginTransaction().Replace(Android.Resource.Id.Content, new SettingsFragment()).Commit();

		}
	}
	public class SettingsFragment : PreferenceFragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The preferences must be loaded first, because the FindPreference calls below look up
			// keys that this XML defines.
			AddPreferencesFromResource(Resource.Xml.preferences);

            // Access ID
            var preferenceAppId = FindPreference("app_id_key");
            preferenceAppId.Summary = Settings.AppId;
            // Each click builds a new dialog. Choosing its single item copies Settings.AppId to
            // the clipboard as plain text labelled "app_id".
            preferenceAppId.PreferenceClick += (d, e) =>
            {
                Item[] items =
                {
                    new Item("Kopiera till urklipp", Resource.Drawable.ic_content_copy)
                };
                // The builder is disposed after Show, and the dialog it created stays on screen.
                using (var alert = new AlertDialog.Builder(Context))
                {
                    alert.SetAdapter(new DialogWithIconsListAdapter(Context, Android.Resource.Layout.SelectDialogItem, Android.Resource.Id.Text1, items), (sender, dialogClickEventArg) =>
                    {
                        var clipboard = (ClipboardManager)Context.GetSystemService(Context.ClipboardService);
                        var clip = ClipData.NewPlainText("app_id", Settings.AppId);
                        clipboard.PrimaryClip = clip;
                    });
                    alert.SetTitle(Resource.String.app_id_title);
                    alert.Show();
                }
            };

            // Versionsnummer
            var preferenceAppVersion = FindPreference("app_version_key");
            // This value is read once when the fragment is created and is not refreshed
            // afterwards.
            preferenceAppVersion.Summary = Settings.AppVersion;

            // Problemrapport
            var preferenceAppLog = FindPreference("app_log_key");

        }
        /// <summary>
        /// This passes straight through to the base view unchanged.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);

        }

    }
}
