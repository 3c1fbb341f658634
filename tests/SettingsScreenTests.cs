/*
 * Starts SettingsActivity through a Launcher script, taps the app_id preference and picks the
 * first dialog entry. It then checks the screen summary, the copy option and that the AppID
 * reached the clipboard.
 */
using Xunit;
using static DALRITRO.App2.Tests.Launcher;

namespace DALRITRO.App2.Tests
{
    public class SettingsScreenTests
    {
        [Fact]
        public void SettingsScreen_ShowsAppIdAndVersion_AndCopiesTheAppId()
        {
            var output = new Launcher().Start("start SettingsActivity", "preference app_id_key", "choose 0");

            var appId = NewAppId(output);
            Assert.Contains("[screen] AppID: " + appId + " | Versionsnummer: 1.0 | Problemrapport: ", output);
            Assert.Contains("[dialog] AppID | 0: Kopiera till urklipp (drawable/ic_content_copy)", output);
            Assert.Contains("[clipboard] app_id: " + appId, output);
        }
    }
}
