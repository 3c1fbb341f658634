/*
 * Checks, through the printed device log, how the app handles the web view's file input,
 * downloads, page permission requests and geolocation prompts. Each test scripts the person's side
 * in order: choose events answer dialogs, result events give activity results, and grant events
 * allow runtime permissions. Every file-input path tested here ends in a file chooser got line,
 * whether or not a picture arrives. That line is how the page's waiting input gets its answer.
 */
using System.IO;
using Xunit;

namespace DALRITRO.App2.Tests
{
    /// <summary>
    /// File input, downloads, and the page's permission and geolocation requests.
    /// </summary>
    public class ChromeClientTests
    {
        readonly Launcher _launcher = new Launcher();

        /// <summary>
        /// The content URI given to the capture intent as its output, where the camera is expected
        /// to write the picture.
        /// </summary>
        const string TempImage = "content://se.dramenix.Dorsato.android.fileprovider/str_ec/temp_image.jpg";

        [Fact]
        public void FileInput_CameraPictureReachesThePage_AndTheTempImageIsRemoved()
        {
            // choose 0 picks the camera entry and result ok reports success, so the page must
            // receive this temp image URI.
            var output = _launcher.Start("file", "choose 0", "result ok");

            Assert.Contains("[dialog] Lägg till bild | 0: Ta en ny bild | 1: Välj från biblioteket | 2: Avbryt", output);
            Assert.Contains("[permissions] asked android.permission.CAMERA", output);
            Assert.Contains("[intent] android.media.action.IMAGE_CAPTURE {output=" + TempImage + "} for result 1", output);
            Assert.Contains("[webview] file chooser got " + TempImage, output);
            // After the picture is handed over, the folder that held the temp image must be gone
            // from the data folder.
            Assert.False(Directory.Exists(Path.Combine(_launcher.DataFolder, "files", "str_ec")));
        }

        [Fact]
        public void FileInput_Cancelled_AsksForCameraPermissionUntilGranted()
        {
            // The first cancel comes before the camera grant and shows the permission snackbar;
            // after the grant, a second cancel shows the cancelled snackbar. choose 2 and back on
            // the dialog each close it, and the page gets null in every case.
            var output = _launcher.Start("file", "choose 0", "result cancel", "grant android.permission.CAMERA", "file", "choose 0", "result cancel",
                "file", "choose 2", "file", "back");

            Assert.Contains("[snackbar] Kamera behörigheter inte tillgängliga [Tillåt]\n[webview] file chooser got null", output);
            Assert.Contains("[snackbar] Avbruten\n[webview] file chooser got null", output);
            Assert.Contains("2: Avbryt\n[webview] file chooser got null", output);
            Assert.Contains("2: Avbryt\n[dialog] cancelled\n[webview] file chooser got null", output);
        }

        [Fact]
        public void FileInput_PickedFromTheLibraryReachesThePage()
        {
            // The picked item's URI comes in the result event and must reach the page unchanged;
            // request code 0 is the library pick, while the camera capture above uses 1.
            var output = _launcher.Start("file", "choose 1", "result ok content://media/external/images/media/7");

            Assert.Contains("[intent] android.intent.action.PICK content://media/external/images/media image/* for result 0", output);
            Assert.Contains("[webview] file chooser got content://media/external/images/media/7", output);
        }

        [Fact]
        public void Download_WithoutStoragePermission_EnqueuesNothing()
        {
            // No grant event comes before the download, so storage permission stays missing: both
            // snackbars appear and nothing is queued.
            var output = _launcher.Start("download https://www.studentportal.example/files/report.pdf application/pdf");

            Assert.Contains("[snackbar] Behöver tillåtelse att ladda ned [Tillåt]\n[snackbar] Behörigheter för nedladdning nekade", output);
            Assert.DoesNotContain("[download]", output);
        }

        [Fact]
        public void Download_SendsTheAuthCookieOnlyToTheAppsHost()
        {
            // Both downloads run with the auth cookie set. Only the app's own host may get it in
            // the headers, while the other host gets the User-Agent alone; the two spaces after
            // cookie: are part of the expected text.
            var output = _launcher.Start("cookie ASP.NET_SessionId=s1", "cookie .SCFORMSAUTH=abc", "grant android.permission.WRITE_EXTERNAL_STORAGE",
                "download https://www.studentportal.example/files/report.pdf application/pdf", "download https://files.example.net/report.pdf application/pdf");

            Assert.Contains("[download] enqueued report.pdf (application/pdf) from https://www.studentportal.example/files/report.pdf to Download/report.pdf; headers: cookie:  .SCFORMSAUTH=abc; User-Agent:", output);
            Assert.Contains("[download] enqueued report.pdf (application/pdf) from https://files.example.net/report.pdf to Download/report.pdf; headers: User-Agent:", output);
        }

        [Fact]
        public void Download_ReadsTheAuthCookieInAnyOrder_WithOrWithoutValues()
        {
            // The auth cookie comes first, its value ends in '=', and a cookie without a value
            // follows; the header must still carry the whole value.
            var output = _launcher.Start("cookie .SCFORMSAUTH=YWJj=", "cookie flag", "grant android.permission.WRITE_EXTERNAL_STORAGE",
                "download https://www.studentportal.example/files/report.pdf application/pdf");

            Assert.Contains("headers: cookie:  .SCFORMSAUTH=YWJj=; User-Agent:", output);
        }

        [Fact]
        public void PagePermissionRequest_IsGrantedOrDeniedByThePerson()
        {
            // Each page request opens a dialog naming the origin and the resource; choose yes
            // grants it and choose no denies it, and each result is printed with the resource.
            var output = _launcher.Start("permission android.webkit.resource.VIDEO_CAPTURE", "choose yes", "permission android.webkit.resource.AUDIO_CAPTURE", "choose no");

            Assert.Contains("[dialog] Behörighet | https://www.studentportal.example vill använda: android.webkit.resource.VIDEO_CAPTURE | yes: Tillåt | no: Avbryt", output);
            Assert.Contains("[permissions] page granted android.webkit.resource.VIDEO_CAPTURE", output);
            Assert.Contains("[permissions] page denied android.webkit.resource.AUDIO_CAPTURE", output);
        }

        [Fact]
        public void Geolocation_WithGpsOff_OffersTheLocationSettings()
        {
            // No event turns GPS on, so the location-disabled dialog is expected. The fine
            // location request is answered with allow but no retain, and choosing yes opens the
            // location settings.
            var output = _launcher.Start("geolocation https://www.studentportal.example", "choose yes");

            Assert.Contains("[dialog] Platsinfo inaktiverad!", output);
            Assert.Contains("[permissions] asked android.permission.ACCESS_FINE_LOCATION (request 0)\n[geolocation] https://www.studentportal.example allow=True retain=False", output);
            Assert.Contains("[intent] android.settings.LOCATION_SOURCE_SETTINGS", output);
        }
    }
}
