using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Plays the program as a player does: the example's scenes from scene 0, a fresh data folder and device, the
    // frames paced to real time (the server stand-in's replies come over HTTP), and clicks on the screen's paths.
    internal static class Menu
    {
        // Starts the program with PlayerPrefs.json holding prefs and waits until the menu has loaded the profile
        // (or shows a dialog).
        internal static void Start(string prefs = "{}", string language = "English", string version = "1.0")
        {
            while (AndroidDialogs.Answer()) { }
            var folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), prefs);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", language);
            Engine.Reset();
            Engine.Version = version;
            // A new process: the menu's first load runs the whole loading chain again, Localizer reads the system
            // language again, and RequestController has its helper object again.
            typeof(CoreMenu).GetField("isLoadingGame", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            typeof(Localizer).GetField("dicLocalizer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            RenewRequestHelper();
            CoreMenu.questData = null;
            Example.Scenes.Register();
            SceneManager.LoadScene(0);
            Until(() => CoreMenu.questData != null || AndroidDialogs.Count > 0);
            // The first page's objects start on the next frames.
            Wait(0.2f);
        }

        // RequestController's coroutine host, which its static constructor makes once per process (Engine.Reset
        // destroyed it).
        internal static void RenewRequestHelper()
        {
            var helper = new GameObject("Helper_RequestController");
            Object.DontDestroyOnLoad(helper);
            RequestController.Helper = (MonoBehaviour)helper.AddComponent(typeof(RequestController).GetNestedType("Help", BindingFlags.NonPublic));
        }

        // Runs frames of 1/30 s in real time until done holds; fails after 20 s.
        internal static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out: " + string.Join("; ", Engine.Errors) + " dialog " + AndroidDialogs.Current);
                Frame();
            }
        }

        // Runs frames for that many seconds of real time (and game time).
        internal static void Wait(float seconds)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(seconds)) Frame();
        }

        static void Frame()
        {
            Engine.Frame(1f / 30f);
            Thread.Sleep(5);
        }

        internal static GameObject Find(string path)
        {
            try { return Example.Program.Find(path); }
            catch (ArgumentException) { return null; }
        }

        // Taps the UI object at path once it shows (a page fills in when the server's reply comes), then lets the
        // reply to what it sent come in and its callback run (wait 0: tap again before the reply).
        internal static void Click(string path, float wait = 0.5f)
        {
            Until(() => Find(path) != null);
            Engine.Click(Example.Program.Find(path));
            if (wait <= 0) return;
            Wait(wait);
            Until(() => Engine.RequestsInFlight == 0);
            Wait(0.1f);
        }

        // What a player sees of the object at path (its texts, images, button state); "" when it is not shown.
        internal static string Seen(string path) => Find(path) is { } go ? Example.Program.Seen(go) : "";
    }
}
