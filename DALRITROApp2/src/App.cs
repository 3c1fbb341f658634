/*
 * Sets the startup page: a master-detail page whose master is MenuDetail and whose detail is
 * MainPage.
 */
using Xamarin.Forms;
using DALRITRO.App2.Views;

namespace DALRITRO.App2
{
    public class App : Application
    {
        public App()
        {
            MainPage = new MasterDetailPage
            {
                Master = new MenuDetail(),
                Detail = new MainPage()
            };
        }
    }
}
