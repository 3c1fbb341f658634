/*
 * Checks the side menu's actions through the printed device log: refresh, forgetting the signed-in
 * account, and the two switches whose values last across starts. As the refresh test shows,
 * tapping an item by name opens the menu first, and the item's effect is printed before the menu
 * closes.
 */
using System.Text.RegularExpressions;
using Xunit;
using static DALRITRO.App2.Tests.Launcher;

namespace DALRITRO.App2.Tests
{
    public class MenuTests
    {
        readonly Launcher _launcher = new Launcher();

        [Fact]
        public void Refresh_ReloadsThePageAndClosesTheMenu()
        {
            var output = _launcher.Start("tap RefreshButton");

            Assert.Contains("[menu] open\n[webview] reload " + AppUrl + "\n[menu] closed\n", output);
        }

        [Fact]
        public void ForgetMe_RemovesTheAccountAndCookiesAndReloadsSignedOut()
        {
            // After the forget step, a new temporary account plus page finished must not lead to a
            // saved account, which shows that the auth cookie was removed as well.
            var output = _launcher.Start(SetAnna, "cookie ASP.NET_SessionId=s1", "cookie .SCFORMSAUTH=abc", "tap Glöm bort mig",
                "js {\"a\":\"setTempAccount\",\"d\":{\"userName\":\"bo\",\"password\":\"x\"}}", "page finished", GetAccount);

            Assert.Contains("[cookies] all removed\n[webview] reload " + AppUrl + "\n[menu] closed\n", output);
            Assert.Contains(NoAccount, output);
        }

        [Fact]
        public void KeepScreenOn_IsSavedAndTheActivityRecreatedWithItOnResume()
        {
            // The switch change needs a restart. Pause and resume then recreate the activity, and
            // everything after its destroyed line must show the flag cleared and the switch off.
            var output = _launcher.Start("tap KeepScreenOnSwitch", "pause", "resume");

            Assert.Contains("[alert] Omstart krävs.", output);
            var recreated = output.Substring(output.IndexOf("[activity] destroyed MainActivity"));
            Assert.Contains("[window] clear flags KeepScreenOn", recreated);
            Assert.Contains("KeepScreenOnSwitch (off)", recreated);
        }

        [Fact]
        public void AutoLogon_IsKeptInTheNextStart_AndTheLabelsShowStoredValues()
        {
            var output = _launcher.Start("tap AllowAutoLogonSwitch");
            Assert.Contains("[screen] AllowAutoLogonSwitch (off)", output);

            // The next start uses the same data folder, so the switch stays off and the info rows
            // show the stored app id, the site and the version.
            var next = _launcher.Start();
            var appId = Regex.Match(next, "Existing appId: (\\S+)").Groups[1].Value;
            Assert.Contains("AllowAutoLogonSwitch (off)", next);
            Assert.Contains("| AppID:  | " + appId + " |", next);
            Assert.Contains("| Sajt:  | " + AppUrl + " | App Version: 1.0", next);
        }
    }
}
