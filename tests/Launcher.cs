using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DALRITRO.App2.Tests
{
    /// <summary>
    /// Starts the app on the device stand-in in its own process, with its own app data folder, and
    /// returns what the device printed for the events given.
    /// </summary>
    public class Launcher
    {
        public const string SetAnna = "js {\"a\":\"setAccount\",\"d\":{\"userName\":\"anna\",\"password\":\"hemligt\"}}";
        public const string GetAccount = "js {\"a\":\"getAccount\",\"d\":null,\"c\":0}";
        public const string Anna = "NativeFuncs[0]({\"hasValue\":true,\"userName\":\"anna\",\"password\":\"hemligt\"";
        public const string NoAccount = "NativeFuncs[0]({\"hasValue\":false,\"userName\":null,\"password\":null";
        public const string AppUrl = "https://www.studentportal.example/?app=1";

        public readonly string DataFolder = Directory.CreateTempSubdirectory("app2-").FullName;

        /// <summary>
        /// The id a first start printed as it made it, as Settings.AppId holds it (without hyphens).
        /// </summary>
        public static string NewAppId(string output) =>
            Regex.Match(output, "Create new appId: (\\S+)").Groups[1].Value.Replace("-", "");

        public string Start(params string[] events)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Launcher.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.Environment["APP2_DATA_DIR"] = DataFolder;
            using (var process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", events) + "\n");
                process.StandardInput.Close();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
