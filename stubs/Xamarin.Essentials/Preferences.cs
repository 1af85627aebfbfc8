// Stand-in for Xamarin.Essentials.Preferences: the served package's netstandard build throws for it.
// Values are kept as key=value lines in a small file under the user's local application data, so
// they survive a restart; the folder is looked up on every call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "Mellavio", "preferences.txt");

        public static int Get(string key, int defaultValue) =>
            Read().TryGetValue(key, out var value) && int.TryParse(value, out var number) ? number : defaultValue;

        public static string Get(string key, string defaultValue) =>
            Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void Set(string key, int value) => Set(key, value.ToString());

        public static void Set(string key, string value)
        {
            var values = Read();
            if (value == null)
                values.Remove(key);
            else
                values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, values.Select(pair => pair.Key + "=" + pair.Value));
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
                return values;
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var split = line.IndexOf('=');
                if (split > 0)
                    values[line.Substring(0, split)] = line.Substring(split + 1);
            }
            return values;
        }
    }
}
