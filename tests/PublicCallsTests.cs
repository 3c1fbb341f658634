/*
 * Exercises the app's public entry points in this process: the account service's encrypted
 * storage, the OPTIONS response builder with its CORS headers, and two MainActivity methods whose
 * effects show up only as console output. The static constructor runs before the first test. It
 * sets APP2_DATA_DIR to a new temporary directory and then launches MainActivity, so all tests
 * share that one activity and data directory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using Android;
using DALRITRO.App2.Droid;
using DALRITRO.App2.Helpers;
using DALRITRO.App2.Services;
using Xamarin.Forms;
using Xunit;

namespace DALRITRO.App2.Tests
{
    /// <summary>
    /// What other code calls: run in this process, with MainActivity started once on the device stand-in.
    /// </summary>
    public class PublicCallsTests
    {
        static readonly MainActivity Main;

        static PublicCallsTests()
        {
            // The variable is set before Launch so the new temporary directory is already in place
            // when MainActivity starts.
            Environment.SetEnvironmentVariable("APP2_DATA_DIR", Directory.CreateTempSubdirectory("app2-").FullName);
            Main = (MainActivity)Handset.Launch(typeof(MainActivity));
        }

        [Fact]
        public void AccountService_KeepsTheAccountEncrypted_AndIgnoresBlankValues()
        {
            var service = DependencyService.Get<IAccountService>();

            // The stored secret must not contain the plain password, yet GetAccount must still
            // recover it. Decrypting with another password may throw CryptographicException or
            // return text, but that text must not contain the password.
            service.SetAccount("anna", "hemligt");
            var secret = Settings.AppSecret;
            Assert.DoesNotContain("hemligt", secret);
            Assert.Equal("hemligt", service.GetAccount().Password);
            string wrong = null;
            try { wrong = Crypto.Decrypt(secret, "another password"); } catch (CryptographicException) { }
            Assert.DoesNotContain("hemligt", wrong ?? "");

            // A blank user name and an empty password are both rejected without replacing the
            // stored account, so "anna" remains.
            service.SetAccount(" ", "x");
            service.SetAccount("bo", "");
            Assert.Equal("anna", service.GetAccount().UserName);

            // An emptied AppSecret makes GetAccount return null rather than throw.
            Settings.AppSecret = "";
            Assert.Null(service.GetAccount());
        }

        [Fact]
        public void OptionsAllowResponse_AnswersWithCorsHeadersAndTheDate()
        {
            var response = OptionsAllowResponse.Build();

            Assert.Equal(200, response.StatusCode);
            Assert.Equal("OK", response.ReasonPhrase);
            Assert.Equal("text/plain", response.MimeType);
            Assert.Equal("GET, POST, DELETE, PUT, OPTIONS", response.ResponseHeaders["Access-Control-Allow-Methods"]);
            Assert.Equal("true", response.ResponseHeaders["Access-Control-Allow-Credentials"]);
            Assert.Equal("https", new Uri(response.ResponseHeaders["Access-Control-Allow-Origin"]).Scheme);
            // The pattern is the RFC 1123 form: day name, two-digit day, month name, four-digit
            // year, time, then GMT.
            Assert.Matches(@"^[A-Z][a-z]{2}, \d\d [A-Z][a-z]{2} \d{4} \d\d:\d\d:\d\d GMT$", response.ResponseHeaders["Date"]);
        }

        [Fact]
        public void Backdoors_ShowTheToastAndFinishTheActivity()
        {
            // The toast and the finish call are seen only as lines written to Console.Out. The
            // finally block restores the original writer even if a call throws.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal("x", Main.SavedAccount("x"));
                Main.HardExitBackdoor();
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[toast] Coconut", output.ToString());
            Assert.Contains("[activity] finish MainActivity", output.ToString());
        }
    }
}
