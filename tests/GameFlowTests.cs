/*
 * Drives the example game's flow from start to end: entering the start area, moving between and
 * confirming choices, hints, conditions on options, saving, loading the credits and quitting, plus
 * direct checks of choice selection, event sorting and conditions. Most tests start the main scene
 * with Game.Start, send commands through MainScene.Send or PlayerInput.Press, advance time with
 * Host.RunSeconds and then read the heard console text through Game.Heard. Global FMOD parameters
 * such as terrain and lamp_taken are read or set on the studio system to check or steer what the
 * areas do.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AudioGame.Audio;
using AudioGame.Audio.FMOD;
using AudioGame.Data;
using AudioGame.Environment;
using AudioGame.Environment.Directions.ScriptableObjects;
using AudioGame.Example;
using AudioGame.Managers;
using FMODUnity;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

namespace AudioGame.Tests
{
    public class GameFlowTests
    {
        /// <summary>
        /// Reads the interactionElements list of the area's FMOD event ref, searching the children
        /// including inactive ones; tests edit the returned list in place to change what the area
        /// offers.
        /// </summary>
        private static List<FMODEvent> Elements(Area area) => (List<FMODEvent>)area.GetComponentInChildren<FMODEventRef>(true).Get("interactionElements");

        /// <summary>
        /// Reads a global FMOD parameter by name and discards the final value.
        /// </summary>
        private static float Global(string name)
        {
            RuntimeManager.StudioSystem.getParameterByName(name, out float value, out _);
            return value;
        }

        private static void StartWithExitInTheInspector(bool graph = false)
        {
            // No play time is run at first, so the player can be changed before anything starts;
            // unless graph is set, the scene graph is removed and the start area comes from
            // currentArea, set to Exit.
            Game.Start(0);
            if (!graph)
            {
                MainScene.Player.GetComponent<SceneGraphBehaviour>().graph = null;
            }
            MainScene.Player.Set("currentArea", MainScene.Exit);
            Host.RunSeconds(9);
        }

        [Theory]
        [InlineData(true, "Hall", "event:/Hall/Exit (global_direction=0)", TerrainType.STONE)]
        [InlineData(false, "Exit", "event:/Exit/Friend", TerrainType.GRAVEL)]
        public void NewGameEntersTheStartAreaFromTheGraphElseTheInspectorAndAnnouncesTheFirstChoice(bool graph, string area, string firstChoice, TerrainType terrain)
        {
            StartWithExitInTheInspector(graph);

            string heard = Game.Heard();
            int description = heard.IndexOf($"[FMOD] play event:/{area}/Description");
            // The description must be heard, and heard before the first choice; InRange also fails
            // when the description is missing, because IndexOf then returns -1.
            Assert.InRange(description, 0, heard.IndexOf("[FMOD] play " + firstChoice));
            // Each start area is expected to set the terrain global: stone for the Hall, gravel
            // for the Exit.
            Assert.Equal((float)terrain, Global("terrain"));
            Assert.Equal(area, ((Area)MainScene.Player.Get("currentArea")).name);
        }

        [Fact]
        public void LeftAndRightWrapTheChoicesAndAPressDuringAnAnnouncementSkipsItThenApplies()
        {
            Game.Start();
            var input = MainScene.Player.GetComponent<PlayerInput>();
            Game.Heard();

            // A left move from the first choice is expected to announce the Guard.
            input.Press("Move", new Vector2(-1, 0));
            Host.RunSeconds(1);
            Assert.Contains("[FMOD] play event:/Hall/Guard", Game.Heard());

            // The Guard lasts 3 s: only the skip ends it in time for the replayed press.
            input.Press("Move", new Vector2(1, 0));
            Host.RunSeconds(0.5f);
            Assert.Contains("[FMOD] play event:/Hall/Exit (global_direction=0)", Game.Heard());
        }

        [Fact]
        public void ConfirmingAnExitTurnsThePlayerWalksAndEntersTheDestination()
        {
            Game.Start();
            // The player faces 90 degrees before confirming, so the turn toward the exit shows as
            // a yaw of 0 afterwards.
            MainScene.Player.transform.eulerAngles = new Vector3(0, 90, 0);
            Game.Heard();

            MainScene.Send("confirm");
            Host.RunSeconds(1);

            Assert.Contains("[Timeline] play Front", Game.Heard());
            Assert.Equal(0f, MainScene.Player.transform.eulerAngles.y, 2);
            // After one second the player is expected to be in the Corridor, which sets the
            // terrain global to wood.
            Assert.Same(MainScene.Corridor, MainScene.Player.Get("currentArea"));
            Assert.Equal((float)TerrainType.WOOD, Global("terrain"));
        }

        [Fact]
        public void ConfirmingATalkPlaysItAndSavesTheGame()
        {
            Game.Start();
            MainScene.Send("left");
            Game.Heard();

            MainScene.Send("confirm");
            Host.RunSeconds(1);

            string heard = Game.Heard();
            // The confirm sound must come before the Guard's talk in the heard output.
            Assert.InRange(heard.IndexOf("[FMOD] play event:/UI/Confirm"), 0, heard.IndexOf("[FMOD] play event:/Hall/Guard"));
            // The save file lies under persistentDataPath, which Game.Reset points at a new
            // temporary folder for each test; the chosen option is stored as index 2.
            var save = JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "other", "save.json")));
            Assert.Equal("Hall", save.playerArea);
            Assert.Equal(2, save.playerChoice);
        }

        [Theory]
        [InlineData(180f, 2)]
        [InlineData(359.99f, 0)]
        public void DirectionHintPlaysTheOrientationOfTheFacing(float yaw, int direction)
        {
            Game.Start();
            MainScene.Player.transform.eulerAngles = new Vector3(0, yaw, 0);

            MainScene.Send("hint");

            Assert.Contains($"[FMOD] play event:/UI/Orientation (player_direction={direction})", Game.Heard());
        }

        [Fact]
        public void AnOptionWhoseConditionFailsIsHiddenFromTheChoices()
        {
            Game.Start(0);
            // lamp_taken is raised before any play time, so the lamp option is already hidden when
            // the Hall starts; right then lands on the Guard and nothing about the Lamp is heard.
            RuntimeManager.StudioSystem.setParameterByName("lamp_taken", 1);
            Host.RunSeconds(9);

            MainScene.Send("right");

            string heard = Game.Heard();
            Assert.Contains("[FMOD] play event:/Hall/Guard", heard);
            Assert.DoesNotContain("Lamp", heard);
        }

        [Fact]
        public void AnInteractionInTheFinalAreaLoadsTheCredits()
        {
            StartWithExitInTheInspector();

            // The wait command after the confirm gives the final interaction time to finish before
            // the active scene is checked.
            MainScene.Send("confirm");
            MainScene.Send("wait 3");

            Assert.Equal("Credits", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void QuitEndsTheHostLoop()
        {
            Game.Start();

            MainScene.Send("quit");

            Assert.True(Host.QuitRequested);
            // Quit is expected to stop the loop at once: the flag is set and the clock is still
            // within about a tenth of a second of the nine seconds already played.
            Assert.True(Time.time < 9.1f);
        }

        [Theory]
        [InlineData(-1, 0, 2)]
        [InlineData(-1, 1, 0)]
        [InlineData(1, 2, 0)]
        [InlineData(1, 1, 2)]
        public void SelectChoiceWrapsAtBothEnds(int axis, int current, int expected)
        {
            Game.Start(0);
            var direction = MoveDirection.CreateFrom(new Vector2(axis, 0),
                new List<MoveDirection> { ScriptableObject.CreateInstance<LeftDirection>(), ScriptableObject.CreateInstance<RightDirection>() });

            // The cases imply three Hall choices, 0 to 2: left from 0 wraps to 2, right from 2
            // wraps to 0, and the other cases move by one step.
            Assert.Equal(expected, direction.SelectChoice(current, MainScene.Hall));
        }

        [Fact]
        public void WhileChasedAChoiceIsRandomAmongTheExitsOnly()
        {
            Game.Start(0);
            FieldInfo activeRubroField = typeof(Area).GetField("activeRubro", BindingFlags.NonPublic | BindingFlags.Static);
            // activeRubro is a static of Area; setting it to any GameObject puts the player in the
            // chased state, and the finally block clears it so later tests are not affected.
            activeRubroField.SetValue(null, new GameObject("Rubro"));
            // A fixed seed makes the random choices the same on every run.
            Random.InitState(7);
            try
            {
                foreach (MoveDirection direction in new MoveDirection[] { ScriptableObject.CreateInstance<LeftDirection>(), ScriptableObject.CreateInstance<RightDirection>() })
                {
                    // Over 20 tries in the Corridor both exits 0 and 1 appear in either direction;
                    // in the Hall only choice 0 is ever picked.
                    Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 20).Select(i => direction.SelectChoice(0, MainScene.Corridor)).Distinct().OrderBy(c => c));
                    Assert.Equal(new[] { 0 }, Enumerable.Range(0, 10).Select(i => direction.SelectChoice(0, MainScene.Hall)).Distinct());
                }
            }
            finally
            {
                activeRubroField.SetValue(null, null);
            }
        }

        [Fact]
        public void SortEventsPutsExitsByIndexThenItemsThenPeople()
        {
            var events = new List<FMODEvent>
            {
                new FMODEvent { EventType = InteractableElementType.NPC, EventData = new FMODNpcData() },
                new FMODEvent { EventType = InteractableElementType.TRANSITION, EventData = new FMODTransitionData { TransitionIndex = 2 } },
                new FMODEvent { EventType = InteractableElementType.ITEM, EventData = new FMODItemData() },
                new FMODEvent { EventType = InteractableElementType.TRANSITION, EventData = new FMODTransitionData { TransitionIndex = 0 } },
            };

            events.Sort(FMODEvent.SortEvents);

            // The expected order is transitions by TransitionIndex, then items, then NPCs; each
            // label adds GetTransitionOrientation, which the expected labels show as 0 for every
            // entry but the second transition.
            Assert.Equal(new[] { "TRANSITION0", "TRANSITION2", "ITEM0", "NPC0" },
                events.Select(e => e.EventType + e.EventData.GetTransitionOrientation().ToString()));
        }

        [Theory]
        [InlineData(ComparisonEnum.EQUAL, 1, true)]
        [InlineData(ComparisonEnum.EQUAL, 0, false)]
        [InlineData(ComparisonEnum.LESSER, 0, true)]
        [InlineData(ComparisonEnum.LESSER, 1, false)]
        [InlineData(ComparisonEnum.BIGGER, 2, true)]
        [InlineData(ComparisonEnum.BIGGER, 1, false)]
        public void InteractionConditionComparesTheGlobalWithItsTarget(ComparisonEnum comparison, float value, bool shown)
        {
            Game.Start(0);
            FMODEvent lamp = Elements(MainScene.Hall).First(e => e.EventType == InteractableElementType.ITEM);
            // The lamp gets one condition on lamp_taken with target 1: EQUAL shows it at 1, LESSER
            // at 0 and BIGGER at 2, and each hides it at the other value.
            lamp.Conditions = new List<FMODOptionCondition> { new FMODOptionCondition { parameter = "lamp_taken", comparison = comparison, target = 1 } };
            RuntimeManager.StudioSystem.setParameterByName("lamp_taken", value);

            // The conditions are applied by activating or hiding each element's GameObject, which
            // is read back through activeSelf.
            MainScene.Hall.AudioRef.CheckInteractionCondition();

            Assert.Equal(shown, lamp.EventData.GetGameObject().activeSelf);
        }

        [Theory]
        [InlineData("right")]
        [InlineData("confirm")]
        public void AChoiceInAnAreaWithNoOptionsIsReportedAndPlaysNothing(string command)
        {
            Game.Start();
            // Removing every entry except the description leaves the Hall with no options, so both
            // a move and a confirm point past the end of the list.
            Elements(MainScene.Hall).RemoveAll(e => e.EventType != InteractableElementType.DESCRIPTION);
            Game.Heard();

            MainScene.Send(command);

            string heard = Game.Heard();
            Assert.Contains("Possible interactions are less than selected option", heard);
            Assert.DoesNotContain("[FMOD] play event:/Hall", heard);
        }
    }
}
