/*
 * Registered with the Xamarin.Forms dependency service, it clears every cookie stored in the
 * shared WebView cookie manager.
 */
using Android.Webkit;
using DALRITRO.App2.Services;

[assembly: Xamarin.Forms.Dependency(typeof(DALRITRO.App2.Droid.Helpers.ClearCookies))]

namespace DALRITRO.App2.Droid.Helpers
{
    class ClearCookies : IClearCookies
    {
        public void ClearAllCookies()
        {
            CookieManager.Instance.RemoveAllCookie();
        }
    }
}
