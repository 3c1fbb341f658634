/*
 * Runs the app in a new process for each Start call and checks the printed device log for the
 * bridge between page script and native code. xUnit makes a new class instance per test, so each
 * test gets its own Launcher and data folder, and a second Start in the same test sees what the
 * first one saved. Page calls are js events whose JSON holds the action in a, the data in d and an
 * optional callback index in c. Answers show up as NativeFuncs[c](...) calls run in the web view.
 */
using Xunit;
using static DALRITRO.App2.Tests.Launcher;

namespace DALRITRO.App2.Tests
{
    /// <summary>
    /// The start, the page loaded, and the page's calls through the bridge.
    /// </summary>
    public class BridgeTests
    {
        readonly Launcher _launcher = new Launcher();

        /// <summary>
        /// A temporary account, which the tests below expect to be stored only when the auth cookie
        /// exists at page load.
        /// </summary>
        const string SetTempAccount = "js {\"a\":\"setTempAccount\",\"d\":{\"userName\":\"bo\",\"password\":\"x\"}}";

        [Fact]
        public void Start_LoadsTheAppUrlAndKeepsTheAppIdForTheNextStart()
        {
            var output = _launcher.Start("page finished");

            Assert.Contains("[window] add flags KeepScreenOn", output);
            Assert.Contains("[window] status bar color #FF000000", output);
            Assert.Contains("[permissions] asked android.permission.ACCESS_FINE_LOCATION", output);
            Assert.Contains("[permissions] asked android.permission.WRITE_EXTERNAL_STORAGE", output);
            Assert.Contains("App Version: 1.0", output);
            Assert.Contains("[webview] load " + AppUrl, output);
            Assert.Contains("[webview] run javascript: function Native(action, data){JsBridge.call(", output);
            Assert.Contains("function NativeFunc(action, data, callback){", output);
            var appId = NewAppId(output);
            // The second start uses the same data folder, so it must find the id saved by the
            // first instead of making a new one.
            Assert.Contains("Existing appId: " + appId, _launcher.Start());
        }

        [Fact]
        public void PageLoaded_WithAuthCookie_SavesTheTempAccountAndTheServerName()
        {
            // The cookies come before page finished, so they exist when the page load is handled;
            // GetAccount afterwards shows whether the temporary account was stored.
            var output = _launcher.Start(SetTempAccount, "cookie ASP.NET_SessionId=s1", "cookie .SCFORMSAUTH=abc",
                "cookie X-MachineName=web01", "page finished", GetAccount);

            Assert.Contains("NativeFuncs[0]({\"hasValue\":true,\"userName\":\"bo\",\"password\":\"x\"", output);
            // The server name is taken from the X-MachineName cookie value and is expected in the
            // info text of the next start.
            Assert.Contains("| Server: web01 |", _launcher.Start());
        }

        [Fact]
        public void PageLoaded_ReadsTheCookiesInAnyOrder_WithOrWithoutValues()
        {
            // Here the auth cookie comes first, a cookie without a value sits in between, and the
            // machine name value ends in '=', so the whole value must be kept and not cut at its
            // own equals sign.
            var output = _launcher.Start(SetTempAccount, "cookie .SCFORMSAUTH=abc", "cookie flag", "cookie X-MachineName=d2ViMDE=",
                "page finished", GetAccount);

            Assert.Contains("NativeFuncs[0]({\"hasValue\":true,\"userName\":\"bo\",\"password\":\"x\"", output);
            Assert.Contains("| Server: d2ViMDE= |", _launcher.Start());
        }

        [Fact]
        public void PageLoaded_WithoutAuthCookie_LeavesTheTempAccountUnsaved()
        {
            // Only the session cookie is set, so the answer must be the empty account with
            // hasValue false.
            var output = _launcher.Start(SetTempAccount, "cookie ASP.NET_SessionId=s1", "page finished", GetAccount);

            Assert.Contains(NoAccount, output);
        }

        [Fact]
        public void SetAccount_IsAnsweredToGetAccountAndKeptForTheNextStart()
        {
            // The callback indices route the answers: getAccount goes to NativeFuncs[0], and
            // getAppId goes to NativeFuncs[1] with the id in quotes.
            var output = _launcher.Start(SetAnna, GetAccount, "js {\"a\":\"getAppId\",\"d\":null,\"c\":1}");

            Assert.Contains(Anna, output);
            var appId = NewAppId(output);
            Assert.Contains("[webview] run javascript: NativeFuncs[1](\"" + appId + "\");", output);
            // A later start must still return the account, so it has to be stored and not only
            // held in memory.
            Assert.Contains(Anna, _launcher.Start(GetAccount));
        }

        [Fact]
        public void SetAccount_WithoutPassword_ShowsAnAlertAndSavesNothing()
        {
            // Data without a password is refused; the alert is checked along with its button text.
            var output = _launcher.Start("js {\"a\":\"setAccount\",\"d\":{\"userName\":\"anna\"}}", GetAccount);

            Assert.Contains("[alert] Ett fel inträffade | Det går inte skapa konto just nu, prova igen senare. | OK!", output);
            Assert.Contains(NoAccount, output);
        }

        [Fact]
        public void SetAccount_ThatCantBeStored_ShowsAnAlert()
        {
            // A folder named accounts.json makes writing the account file fail; the test expects
            // the alert, and Start still requires exit code 0.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(_launcher.DataFolder, "accounts.json"));
            var output = _launcher.Start(SetAnna);

            Assert.Contains("[alert] Ett fel inträffade | Det går inte skapa konto just nu, prova igen senare.", output);
        }

        [Fact]
        public void RemoveAccount_ForgetsTheAccount_AndExitAppEndsTheApp()
        {
            // exitApp ends the process, so nothing from the later page finished event may come
            // after the exit line.
            var output = _launcher.Start(SetAnna, "js {\"a\":\"removeAccount\"}", GetAccount, "js {\"a\":\"exitApp\"}", "page finished");

            Assert.Contains(NoAccount, output);
            Assert.EndsWith("[app] exit 0\n", output);
        }
    }
}
