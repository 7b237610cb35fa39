/*
 * Drives the Rubro chase, pause handling and save files of the main scene through a scripted host,
 * reading results from announcements, object state and FMOD global parameters. EnterCorridor and
 * FleeToHall script a shared timeline for the Rubro tests; the rubro prefab's tuning fields are
 * set before the Corridor is entered. The remaining tests call GameManager directly, some on a
 * bare asset with no scene. They check pause state transitions, save paths per store account, and
 * what the save JSON holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AudioGame.Audio;
using AudioGame.Data;
using AudioGame.Environment;
using AudioGame.Example;
using AudioGame.Managers;
using FMOD.Studio;
using FMODUnity;
using Steamworks;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Playables;
using Xunit;

namespace AudioGame.Tests
{
    public class RubroPauseSaveTests
    {
        /// <summary>
        /// Reads an FMOD Studio global parameter by name, returning the value as set and discarding
        /// the final value.
        /// </summary>
        private static float Global(string name)
        {
            RuntimeManager.StudioSystem.getParameterByName(name, out float value, out float _);
            return value;
        }

        // Game.Start, then the Corridor entered (Rubro spawned, chase from about 15 s), t = 12 s.
        private static void EnterCorridor(double timeToEscape = 60, int distanceToEscape = 1, double timeRemaining = 40, bool rubroAudio = true)
        {
            Game.Start();
            // The settings go on the prefab's RubroBehaviour, so the instance spawned in the
            // Corridor is a copy that carries them. Clearing audioRef gives the case without Rubro
            // audio.
            var rubro = ((GameObject)MainScene.Corridor.Get("rubroPrefab")).GetComponent<RubroBehaviour>()
                .Set("timeToEscape", timeToEscape).Set("distanceToEscape", distanceToEscape).Set("timeRemaining", timeRemaining);
            if (!rubroAudio)
            {
                rubro.Set("audioRef", null);
            }
            MainScene.Send("confirm");
        }

        // From the Corridor back to the Hall once the only way out (Back) is announced; arrives at about 24 s.
        private static void FleeToHall()
        {
            Host.RunSeconds(9);
            MainScene.Send("confirm");
            Host.RunSeconds(1);
        }

        /// <summary>
        /// Seventeen more seconds bring the clock to about 29 s: only the intro has played and the
        /// Corridor is still active. By about 36 s the Rubro timeline, the defeat event, the Game
        /// over announcement and the game-over menu must all have appeared, with the rubro
        /// parameter at GAMEOVER.
        /// </summary>
        [Fact]
        public void RubroSpawnsWithIntroAndCatchesAStillPlayerWhenItStartsMoving()
        {
            EnterCorridor();
            Host.RunSeconds(17);

            string heard = Game.Heard();
            Assert.Contains("[FMOD] play event:/Rubro/Intro", heard);
            Assert.DoesNotContain("[Timeline] play Rubro", heard);
            Assert.True(MainScene.Corridor.gameObject.activeSelf);

            Host.RunSeconds(7);
            heard = Game.Heard();
            Assert.Contains("[Timeline] play Rubro", heard);
            Assert.Contains("[FMOD] play event:/Rubro/Defeat", heard);
            Assert.Contains("[UAP] Game over", heard);
            Assert.True(MainScene.GameOverMenu.gameObject.activeSelf);
            Assert.Equal((float)RubroState.GAMEOVER, Global("rubro"));
        }

        /// <summary>
        /// Entering at about 12 s and waiting 14 s reaches about 26 s, which the test expects to be
        /// past the shortened chase timer and the capture.
        /// </summary>
        [Fact]
        public void WhenTheChaseTimeRunsOutTheRubroApproachesAndCatchesThePlayer()
        {
            // Chase from about 15 s with 5 s on the main timer, before the movement timer's 15 s.
            EnterCorridor(timeRemaining: 5);
            Host.RunSeconds(14);

            string heard = Game.Heard();
            Assert.Contains("[Timeline] play Rubro", heard);
            Assert.Contains("[UAP] Game over", heard);
            Assert.Equal((float)RubroState.GAMEOVER, Global("rubro"));
        }

        /// <summary>
        /// With distanceToEscape 1, three seconds after reaching the Hall the escape event plays
        /// and no RubroBehaviour is left. The rubro parameter reaches ESCAPE only in the row where
        /// the Rubro keeps its audioRef.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MovingAwayFromTheRubroEscapesByDistanceAndRemovesIt(bool rubroAudio)
        {
            EnterCorridor(rubroAudio: rubroAudio);
            FleeToHall();
            Host.RunSeconds(3);

            Assert.Contains("[FMOD] play event:/Rubro/Escape", Game.Heard());
            Assert.Equal(rubroAudio, Global("rubro") == (float)RubroState.ESCAPE);
            Assert.Empty(Object.FindObjectsOfType<RubroBehaviour>());
        }

        [Theory]
        [InlineData(50.0, RubroState.ESCAPE)]
        [InlineData(60.0, RubroState.CHASE)]
        public void RubroEscapeByTimeNeedsTheTimerWithIncrementToReachTimeToEscape(double timeToEscape, RubroState state)
        {
            // Confirmed about 6 s into the chase: 40 - 6 + 9 (movement time left) + 10 (increment) = 53 s.
            EnterCorridor(timeToEscape, distanceToEscape: 2);
            // 53 s reaches the 50 s threshold, so that row escapes. It falls short of 60 s, so the
            // other row stays in CHASE with no escape event. distanceToEscape 2 keeps the distance
            // rule out of this check.
            FleeToHall();

            Assert.Equal((float)state, Global("rubro"));
            Assert.Equal(state == RubroState.ESCAPE, Game.Heard().Contains("[FMOD] play event:/Rubro/Escape"));
        }

        /// <summary>
        /// With distanceToEscape 2 the flight ends still in CHASE. Finishing an interaction in the
        /// Corridor and then checking movement puts the player back in the Rubro's area, and the
        /// counter must reach exactly 1 across both steps. The handler is removed afterwards
        /// because OnGameOver is static and outlives the test.
        /// </summary>
        [Fact]
        public void WalkingBackIntoTheRubrosAreaIsCaptureToldOnce()
        {
            int told = 0;
            System.Action tell = () => told++;
            EnterCorridor(distanceToEscape: 2);
            FleeToHall();
            Assert.Equal((float)RubroState.CHASE, Global("rubro"));
            RubroBehaviour.OnGameOver += tell;

            MainScene.Player.FinishedInteraction(MainScene.Corridor);
            Host.RunSeconds(1);
            Area.RubroStateAfterPlayerMovement(MainScene.Corridor, MainScene.Player.transform);
            Host.RunSeconds(1);
            RubroBehaviour.OnGameOver -= tell;

            Assert.Equal((float)RubroState.GAMEOVER, Global("rubro"));
            Assert.Contains("[FMOD] play event:/Rubro/Defeat", Game.Heard());
            Assert.Equal(1, told);
        }

        /// <summary>
        /// Confirm is held for 1.5 s before pausing, and a UI probe event starts after the pause.
        /// While paused, the Hall's Front director, the Hall audio and input are held, and the
        /// intro is not heard. The pause snapshot plays with Pause at 1, yet the probe keeps
        /// playing. Back returns to INTERACTING, sets Pause to 0, stops the probe and lets the
        /// intro play.
        /// </summary>
        [Fact]
        public void PauseHoldsAudioTimelineAndInputAndBackResumes()
        {
            Game.Start();
            var input = MainScene.Player.GetComponent<PlayerInput>();
            input.Press("Confirm");
            Host.RunSeconds(1.5f);
            PlayableDirector front = MainScene.Hall.GetComponentsInChildren<PlayableDirector>().First(d => d.name == "Front");
            var probe = RuntimeManager.CreateInstance(new EventReference { Path = "event:/UI/Confirm" });
            var snapshot = (EventInstance)MainScene.AudioManager.Get("pauseInstance");

            MainScene.Send("pause");
            probe.start();
            Host.RunSeconds(2);

            Assert.Equal(GameManager.GameState.PAUSED, MainScene.GameManager.CurrentGameState);
            Assert.Equal(PlayState.Paused, front.state);
            Assert.True(MainScene.Hall.AudioRef.IsPaused);
            Assert.DoesNotContain("[FMOD] play event:/Rubro/Intro", Game.Heard());
            Assert.False(input.inputIsActive);
            Assert.True(MainScene.PauseMenu.gameObject.activeSelf);
            snapshot.getPlaybackState(out PLAYBACK_STATE snapshotState);
            snapshot.getParameterByName("Pause", out float pause);
            Assert.Equal(PLAYBACK_STATE.PLAYING, snapshotState);
            Assert.Equal(1f, pause);
            probe.getPlaybackState(out PLAYBACK_STATE probeState);
            Assert.Equal(PLAYBACK_STATE.PLAYING, probeState);

            MainScene.Send("back");

            Assert.Equal(GameManager.GameState.INTERACTING, MainScene.GameManager.CurrentGameState);
            Assert.False(MainScene.PauseMenu.gameObject.activeSelf);
            Assert.True(input.inputIsActive);
            snapshot.getParameterByName("Pause", out pause);
            Assert.Equal(0f, pause);
            probe.getPlaybackState(out probeState);
            Assert.Equal(PLAYBACK_STATE.STOPPED, probeState);
            Assert.Contains("[FMOD] play event:/Rubro/Intro", Game.Heard());
        }

        /// <summary>
        /// A popup shown over the pause menu takes the first back, leaving the pause menu open and
        /// the game paused.
        /// </summary>
        [Fact]
        public void BackClosesThePopupAboveThePauseMenuAndStaysPaused()
        {
            Game.Start();
            MainScene.Send("pause");
            MainScene.GameOverMenu.Show();

            MainScene.Send("back");

            Assert.False(MainScene.GameOverMenu.gameObject.activeSelf);
            Assert.True(MainScene.PauseMenu.gameObject.activeSelf);
            Assert.True(MainScene.GameManager.IsPaused);
        }

        /// <summary>
        /// After the flight, the save exists at other/save.json under the persistent data path. The
        /// path is set again after Game.Reset so the new run reads the same folder. The load must
        /// bring back the Hall description without the Rubro hint, a yaw of 180 degrees, the
        /// Corridor's spawned flag and lamp_taken at 1. CleanSaveFile then deletes the file and
        /// clears IsLoadGame.
        /// </summary>
        [Fact]
        public void ContinueRestoresPoseRubroFlagsAndFmodParametersAndCleanRemovesTheSave()
        {
            EnterCorridor();
            RuntimeManager.StudioSystem.setParameterByName("lamp_taken", 1);
            FleeToHall();
            string data = Application.persistentDataPath;
            string save = Path.Combine(data, "other", "save.json");
            Assert.True(File.Exists(save));

            Game.Reset();
            Application.persistentDataPath = data;
            MainScene.StartUp();
            MainScene.Load();
            Host.RunSeconds(9);

            string heard = Game.Heard();
            Assert.Contains("[FMOD] play event:/Hall/Description", heard);
            Assert.DoesNotContain("[FMOD] play event:/Ambience/Rubro Hint", heard);
            Assert.Equal(180f, MainScene.Player.transform.eulerAngles.y, 1);
            Assert.True(MainScene.Corridor.AlreadySpawnedRubro);
            Assert.Equal(1f, Global("lamp_taken"));

            MainScene.GameManager.CleanSaveFile();

            Assert.False(File.Exists(save));
            Assert.False(MainScene.GameManager.IsLoadGame);
        }

        /// <summary>
        /// Signed in as 42 with a remote file present, SaveGame writes 42/42.json locally. Opening
        /// the Steam overlay pauses with the pause menu shown, and closing it returns to IDLE with
        /// the menu hidden. CleanSaveFile then removes both the local and the remote copy. The
        /// finally block clears the remote folder so later tests do not see it.
        /// </summary>
        [Fact]
        public void SteamAccountGetsItsOwnSaveTheOverlayPausesAndCleanRemovesTheRemoteSave()
        {
            Game.Reset();
            string remote = Path.Combine(Application.persistentDataPath, "remote");
            Directory.CreateDirectory(remote);
            File.WriteAllText(Path.Combine(remote, "42.json"), "{}");
            SteamRemoteStorage.Folder = remote;
            try
            {
                SteamManager.SignIn(42);
                MainScene.StartUp();
                MainScene.Load();
                Host.RunSeconds(9);
                MainScene.GameManager.SaveGame(0, new Vector2(0, 0), 0, MainScene.Hall);
                string save = Path.Combine(Application.persistentDataPath, "42", "42.json");
                Assert.True(File.Exists(save));

                SteamManager.SetOverlayOpen(true);
                Assert.True(MainScene.GameManager.IsPaused);
                Assert.True(MainScene.PauseMenu.gameObject.activeSelf);
                SteamManager.SetOverlayOpen(false);
                Assert.Equal(GameManager.GameState.IDLE, MainScene.GameManager.CurrentGameState);
                Assert.False(MainScene.PauseMenu.gameObject.activeSelf);

                MainScene.GameManager.CleanSaveFile();
                Assert.False(File.Exists(save));
                Assert.False(File.Exists(Path.Combine(remote, "42.json")));
            }
            finally
            {
                SteamRemoteStorage.Folder = null;
            }
        }

        [Fact]
        public void TheOverlayOverThePauseMenuThenOneResumeGivesBackThePlay()
        {
            Game.Reset();
            SteamManager.SignIn(42);
            MainScene.StartUp();
            MainScene.Load();
            Host.RunSeconds(9);
            // Pauses first, so the overlay opens over an already shown pause menu; the single
            // close must still end the pause and restore input.
            MainScene.Send("pause");

            SteamManager.SetOverlayOpen(true);
            SteamManager.SetOverlayOpen(false);

            Assert.Equal(GameManager.GameState.IDLE, MainScene.GameManager.CurrentGameState);
            Assert.False(MainScene.PauseMenu.gameObject.activeSelf);
            Assert.True(MainScene.Player.GetComponent<PlayerInput>().inputIsActive);
        }

        /// <summary>
        /// Without a store id the save goes to other/save.json; with id 7 it goes to 7/7.json, a
        /// folder and a file both named after the id.
        /// </summary>
        [Theory]
        [InlineData(null, "other/save.json")]
        [InlineData("7", "7/7.json")]
        public void SaveFilePathIsPerStoreAccountElseOther(string storeId, string file)
        {
            Game.Start(0);
            MainScene.GameManager.UpdateSaveFilePath(storeId);

            MainScene.GameManager.SaveGame(0, new Vector2(0, 0), 0, MainScene.Exit);

            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, file)));
        }

        /// <summary>
        /// SaveGame writes yaw 90, position (3, 4), choice 2 and the Exit area. The raw JSON lists
        /// the Rubro spawn flags for all three areas in order. LoadGame returns the same numbers
        /// and replaces the Hall passed by ref with Exit.
        /// </summary>
        [Fact]
        public void SaveInAThreeAreaLevelLoadsBackAreaChoiceAndPose()
        {
            Game.Start(0);
            GameManager manager = MainScene.GameManager;
            manager.SaveGame(90, new Vector2(3, 4), 2, MainScene.Exit);
            var saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "other", "save.json")));
            Area area = MainScene.Hall;

            manager.LoadGame(out double yaw, out Vector2 position, out int choice, ref area);

            Assert.Equal(new[] { "Hall", "Corridor", "Exit" }, saved.hasSpawnedRubro.Select(entry => entry.AreaName));
            Assert.Same(MainScene.Exit, area);
            Assert.Equal((90.0, 3f, 4f, 2), (yaw, position.x, position.y, choice));
        }

        /// <summary>
        /// UpdateGameState(true) moves a bare GameManager asset to INTERACTING. Two TooglePause
        /// calls with no argument pause and then resume, reporting PAUSE then RESUME, and the
        /// resume returns to INTERACTING, the state before the pause.
        /// </summary>
        [Fact]
        public void TooglePauseNoneTogglesAndRestoresTheStateBeforeThePause()
        {
            Game.Reset();
            var manager = Host.CreateAsset<GameManager>();
            var actions = new List<PauseGroupsAction>();
            manager.OnPause += (state, action) => actions.Add(action);
            manager.UpdateGameState(true);

            manager.TooglePause();
            Assert.Equal(GameManager.GameState.PAUSED, manager.CurrentGameState);
            manager.TooglePause();

            Assert.Equal(GameManager.GameState.INTERACTING, manager.CurrentGameState);
            Assert.Equal(new[] { PauseGroupsAction.PAUSE, PauseGroupsAction.RESUME }, actions);
        }

        /// <summary>
        /// With IsPauseEnabled false, TooglePause with PAUSE or NONE leaves the state at IDLE and
        /// raises no OnPause.
        /// </summary>
        [Theory]
        [InlineData(PauseGroupsAction.PAUSE)]
        [InlineData(PauseGroupsAction.NONE)]
        public void DisabledPauseNeitherChangesTheStateNorTellsListeners(PauseGroupsAction action)
        {
            Game.Reset();
            var manager = Host.CreateAsset<GameManager>();
            bool told = false;
            manager.OnPause += (state, performed) => told = true;
            manager.IsPauseEnabled = false;

            manager.TooglePause(action);

            Assert.Equal(GameManager.GameState.IDLE, manager.CurrentGameState);
            Assert.False(told);
        }

        /// <summary>
        /// While paused, GameOver returns false and UpdateGameState(true) is ignored, so after
        /// Resume the state is IDLE rather than INTERACTING. GameOver then succeeds and sets
        /// IsGameOver.
        /// </summary>
        [Fact]
        public void WhilePausedGameOverIsRefusedAndStateUpdatesAreIgnored()
        {
            Game.Reset();
            var manager = Host.CreateAsset<GameManager>();
            manager.Pause();

            Assert.False(manager.GameOver());
            manager.UpdateGameState(true);
            manager.Resume();

            Assert.Equal(GameManager.GameState.IDLE, manager.CurrentGameState);
            Assert.True(manager.GameOver());
            Assert.True(manager.IsGameOver);
        }
    }
}
