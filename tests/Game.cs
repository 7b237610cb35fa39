using System;
using System.IO;
using AudioGame.Example;
using FMODUnity;
using Steamworks;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AudioGame.Tests
{
    /// <summary>
    /// A fresh start for each test: the engine, FMOD, locales, Steam and preferences reset, and the console
    /// captured so a test can read what the player heard.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// What was printed since the last Reset.
        /// </summary>
        public static StringWriter Output { get; private set; } = new StringWriter();

        /// <summary>
        /// Resets everything, with a new empty data folder.
        /// </summary>
        public static void Reset()
        {
            Host.Reset();
            RuntimeManager.Reset();
            SteamManager.SignOut();
            LocalizationSettings.SelectedLocale = null;
            LocalizationSettings.ProjectLocale = null;
            LocalizationSettings.AvailableLocales.Locales.Clear();
            Debug.isDebugBuild = false;
            Application.isMobilePlatform = false;
            AudioListener.pause = false;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "AudioGameTests", Guid.NewGuid().ToString("N"));
            Output = new StringWriter();
            Console.SetOut(Output);
        }

        /// <summary>
        /// Resets and starts the scene "Main" as the example does, running <paramref name="seconds"/> of play.
        /// </summary>
        public static void Start(float seconds = 9)
        {
            Reset();
            MainScene.StartUp();
            MainScene.Load();
            Host.RunSeconds(seconds);
        }

        /// <summary>
        /// Resets and starts the engine with the start-up only (locales, banks, LocalizationManager), for tests
        /// that build their own objects.
        /// </summary>
        public static void StartUpOnly()
        {
            Reset();
            MainScene.StartUp();
            Host.OpenScene("Main");
        }

        /// <summary>
        /// The printed lines since the last call, and clears them.
        /// </summary>
        public static string Heard()
        {
            string text = Output.ToString();
            Output.GetStringBuilder().Clear();
            return text;
        }
    }
}
