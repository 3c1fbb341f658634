/*
 * Checks, through the printed device log, how the app handles links, load errors, the back key and
 * page console output. Link events stand for the page following a URL. An allowed host loads
 * inside the web view with the app URL as referer, while another host, tel and sms links go out
 * through a view intent. Both tested errors are reported as tracked errors, and only the
 * name-resolution error shows the error page.
 */
using Xunit;
using static DALRITRO.App2.Tests.Launcher;

namespace DALRITRO.App2.Tests
{
    /// <summary>
    /// Links, load errors, the back key and console messages.
    /// </summary>
    public class NavigationTests
    {
        readonly Launcher _launcher = new Launcher();

        [Fact]
        public void Link_ToAnAllowedHost_LoadsWithTheReferer()
        {
            var output = _launcher.Start("link https://player.vimeo.com/video/1");

            Assert.Contains("[webview] load https://player.vimeo.com/video/1 (Referer: " + AppUrl + ")", output);
            // A load line without the referer must not appear as well, so the link is loaded only
            // once.
            Assert.DoesNotContain("[webview] load https://player.vimeo.com/video/1\n", output);
            Assert.DoesNotContain("[intent]", output);
        }

        [Fact]
        public void Link_ToAnotherHost_OpensTheBrowserInstead()
        {
            // The link goes to a host outside the allowed set, so it must open through a view
            // intent and never load in the web view.
            var output = _launcher.Start("link https://www.example.org/x");

            Assert.Contains("[intent] android.intent.action.VIEW https://www.example.org/x", output);
            Assert.DoesNotContain("load https://www.example.org/x", output);
        }

        [Fact]
        public void Link_TelAndSms_OpenTheirApps()
        {
            var output = _launcher.Start("link tel:+46701234567", "link sms:+46701234567");

            Assert.Contains("[intent] android.intent.action.VIEW tel:+46701234567", output);
            Assert.Contains("[intent] android.intent.action.VIEW sms:+46701234567", output);
            Assert.DoesNotContain("load tel:", output);
        }

        [Fact]
        public void NetworkError_ShowsTheErrorPage_WhoseRetryReloads()
        {
            // The error page's retry button is tapped by its text; it must close the page and
            // reload the app URL.
            var output = _launcher.Start("error net::ERR_NAME_NOT_RESOLVED", "tap Försök igen");

            Assert.Contains("[screen] ErrorPage", output);
            Assert.Contains("[crash] Exception: net::ERR_NAME_NOT_RESOLVED", output);
            Assert.Contains("[screen] closed ErrorPage\n[webview] reload " + AppUrl, output);
        }

        [Fact]
        public void OtherError_IsReportedWithoutTheErrorPage()
        {
            var output = _launcher.Start("error net::ERR_CONNECTION_RESET");

            Assert.Contains("[crash] Exception: net::ERR_CONNECTION_RESET", output);
            Assert.DoesNotContain("ErrorPage", output);
        }

        [Fact]
        public void Back_TellsThePageToNavigateBackLater()
        {
            // The console event after back is logged before the NavigateBack call, so the script
            // is run later and not at the key press.
            var output = _launcher.Start("back", "console hello");

            Assert.True(output.IndexOf("[log] D/MyApplication: hello") < output.IndexOf("[webview] run javascript: NavigateBack()"));
        }

        [Fact]
        public void ConsoleMessage_IsLogged()
        {
            var output = _launcher.Start("console hello");

            Assert.Contains("[log] D/MyApplication: hello -- From line 1 of " + AppUrl, output);
        }
    }
}
