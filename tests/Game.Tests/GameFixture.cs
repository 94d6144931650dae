// Each test starts the game as the start does, on a fresh profile folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        readonly string profile = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Directory.CreateDirectory(profile);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", profile);
            Play.Scenes.RegisterAll();
            ResetAll();
        }

        /// <summary>
        /// Loads the first scene as the start does, on a profile past its first run (its benchmark has run) at that
        /// tutorial stage, or on a fresh one, whose first run goes into the tutorial battle, with tutorialStarted.
        /// </summary>
        protected static void StartGame(PlayerInfo.TutorialStage stage = PlayerInfo.TutorialStage.fin)
        {
            if (stage != PlayerInfo.TutorialStage.tutorialStarted)
            {
                // The profile is made as the hangar makes a new one (its name drawn, its stats listed), left at the stage.
                PlayerPrefs.SetInt("benchmarkInit", 1);
                var profile = new GameObject("Profile");
                profile.SetActive(false);
                var player = profile.AddComponent<PlayerInfo>();
                player.playerStats = new System.Collections.Generic.List<PlayerStatInfo>();
                profile.SetActive(true);
                player.CurrentTutorialStage = stage;
                UnityEngine.Object.DestroyImmediate(profile);
            }
            Play.Scenes.Start();
        }

        /// <summary>Starts the game (see StartGame) and goes on from the hangar's main window.</summary>
        protected static void ToHangar(PlayerInfo.TutorialStage stage = PlayerInfo.TutorialStage.fin)
        {
            StartGame(stage);
            for (int i = 0; i < 500 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Hangar"; i++) Run("frames 1");
            Run("frames 5");
            ToMainWindow();
        }

        protected static string Run(string line) => Play.Commands.Run(line);

        /// <summary>
        /// The hangar joins the game server as it starts, and the first connection brings the daily
        /// reward's window over the main one: the tests go on from the main one.
        /// </summary>
        protected static void ToMainWindow()
        {
            for (int i = 0; i < 500 && !PhotonNetwork.insideLobby; i++) Run("frames 1");
            Run("frames 2");
            Run("call MainMenuWindowsExample.GoMain");
        }

        protected static GameObject Find(string path) => Play.Commands.Find(path);
        protected static string Text(string path) => Find(path).GetComponent<UnityEngine.UI.Text>().text;
        protected static bool Shown(string path) => Find(path).activeInHierarchy;

        static void ResetAll()
        {
            Environment.SetEnvironmentVariable("GAME_DEBUG_BUILD", null);
            EngineLoop.Reset();
            PhotonNetwork.ResetStandIn();
            I2.Loc.LocalizationManager.Reload();
        }

        public void Dispose()
        {
            ResetAll();
            try { Directory.Delete(profile, true); } catch (IOException) { }
        }
    }
}
