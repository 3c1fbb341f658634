// Stand-in: the device's app data folder, shared by the replacements below and the device stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Stubs
{
    /// <summary>
    /// The folder named by APP2_DATA_DIR, else ~/.dalritro-app2; files in it last from one start to the next.
    /// </summary>
    public static class AppData
    {
        public static string Folder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("APP2_DATA_DIR")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dalritro-app2");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public static T Load<T>(string fileName) where T : new()
        {
            var path = Path.Combine(Folder, fileName);
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();
        }

        public static void Save<T>(string fileName, T value)
        {
            File.WriteAllText(Path.Combine(Folder, fileName), JsonSerializer.Serialize(value));
        }
    }
}
