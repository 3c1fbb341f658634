/*
 * Returns the running app's version name, read from its package info through the application
 * context.
 */
using Xamarin.Forms;
using DALRITRO.App2.Droid.Services;
using DALRITRO.App2.Services;
using Android.OS;
using Android.Provider;
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Graphics;
using Android;
using Android.Util;
using Android.Net;
using Android.Content.PM;

[assembly: Dependency(typeof(AppVersionServiceImplementation))]
namespace DALRITRO.App2.Droid.Services
{
	public class AppVersionServiceImplementation : IAppVersionService
	{
		public string GetAppVersionName()
		{
            var context = Android.App.Application.Context.ApplicationContext;
            // Flags 0 asks for basic package info only; VersionName is the display string, not the
            // numeric version code.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

		}
	}
}
