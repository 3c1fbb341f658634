/*
 * Settings page for the slide-out menu of a master-detail layout. It shows the app version, ID,
 * URL and server name, and two switches backed by the persisted settings. Its buttons either ask
 * for a page reload or log the user out, sending a MessagingCenter message and then closing the
 * menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TinyAccountManager.Abstraction;
using DALRITRO.App2.Services;
using DALRITRO.App2.Helpers;

namespace DALRITRO.App2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuDetail : ContentPage
    {
        public MenuDetail()
        {
            BackgroundColor = Color.FromRgb(245, 245, 245);

            InitializeComponent();

            // The host is lower-cased before its suffix is compared, so the domain match ignores
            // case.
            var uri = new Uri(Helpers.Settings.AppUrl);
            if (uri.Host.ToLower().EndsWith("dorsato.se"))
            {
                DeveloperMenu.IsVisible = !this.IsVisible;
            }

            // IsToggled is set before the handler is attached, so loading the saved value does not
            // raise the restart alert.
            KeepScreenOnSwitch.IsToggled = Helpers.Settings.KeepScreenOn;
            KeepScreenOnSwitch.Toggled += KeepScreenOn_Toggled;
            AllowAutoLogonSwitch.IsToggled = Helpers.Settings.AllowAutoLogon;

            AppVersionLabel.Text = "App Version: " + DependencyService.Get<IAppVersionService>().GetAppVersionName();
            AppIdLabel.Text = Helpers.Settings.AppId;
            AppUrlLabel.Text = Helpers.Settings.AppUrl;
            ServerNameLabel.Text = Helpers.Settings.ServerName;
        }

        void KeepScreenOn_Toggled(object sender, ToggledEventArgs e)
        {
            Helpers.Settings.KeepScreenOn = e.Value;

            // The alert is not awaited. The setting is saved before the prompt is shown.
            DisplayAlert("Omstart krävs.", "För att inställningen ska börja gälla krävs att du startar om applikationen.", "OK.");
        }

        private void RefreshButton_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, "ReloadPage");
            ((MasterDetailPage)Parent).IsPresented = false;
        }

        private void DeleteMe_Clicked(object sender, EventArgs e)
        {
            // RunSync blocks the UI thread until the async check finishes. The stored account is
            // removed only when it exists.
            var exists = AsyncHelpers.RunSync(() => AccountManager.Current.Exists("Elevcentralen"));

            if (exists)
            {
                AsyncHelpers.RunSync(() => AccountManager.Current.Remove("Elevcentralen"));
            }

            DependencyService.Get<IClearCookies>().ClearAllCookies();

            MessagingCenter.Send(this, "Logout");
            ((MasterDetailPage)Parent).IsPresented = false;
        }

        void AllowAutoLogon_Toggled(object sender, ToggledEventArgs e)
        {
            Helpers.Settings.AllowAutoLogon = e.Value;
        }

        public void ServerName(string name)
        {
            // Unlike the constructor, which shows the raw name, this method adds a "Server: "
            // prefix.
            ServerNameLabel.Text = "Server: " + name;
        }
    }
}
