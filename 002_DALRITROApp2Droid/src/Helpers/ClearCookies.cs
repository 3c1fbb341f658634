using Android.Webkit;
using DALRITRO.App2.Services;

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
