// Stand-in for the Unity engine's Application and Screen: version (set by the host), system language (from
// UNITY_SYSTEM_LANGUAGE or LANG), data folder (UNITY_PERSISTENT_DATA_PATH), reachability, Quit and OpenURL.
using System;
using System.IO;
using System.Net.NetworkInformation;
using UnityStandIn;

namespace UnityEngine
{
    public enum SystemLanguage { Belarusian = 2, English = 10, Russian = 30, Ukrainian = 37, Unknown = 42 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string version => Engine.Version;

        // UNITY_SYSTEM_LANGUAGE (a name such as "Russian" or a code such as "ru"), else the locale in LANG (ru_RU.UTF-8).
        public static SystemLanguage systemLanguage
        {
            get
            {
                var value = Environment.GetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE");
                if (string.IsNullOrEmpty(value)) value = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (Enum.TryParse(value, true, out SystemLanguage named) && Enum.IsDefined(typeof(SystemLanguage), named)) return named;
                switch (value.Split('_', '.', '-')[0].ToLowerInvariant())
                {
                    case "be": return SystemLanguage.Belarusian;
                    case "ru": return SystemLanguage.Russian;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "en": case "c": case "posix": case "": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // UNITY_PERSISTENT_DATA_PATH, else a folder under the user's local application data; created on first use.
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityStandIn");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static NetworkReachability internetReachability =>
            NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void Quit() => Engine.QuitRequested = true;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
