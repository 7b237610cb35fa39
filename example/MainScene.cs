/*
 * Sets up and drives the game scene "Main" from code instead of from a scene file. StartUp adds
 * the locales and a debug string, declares the FMOD global parameters, buses, audio table and
 * events, and then runs the before-scene-load initializers. Load opens the scene and passes Build
 * to Host, and Build fills in the static properties in a fixed order, because later steps read
 * what earlier ones set: the managers first, then the UI, the three areas, and last the player and
 * its graph. Send maps a typed word to an input action, presses it on every active PlayerInput,
 * and then runs frames. StartUp has to come before Load, since Build refers to event paths and the
 * pause snapshot declared there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AudioGame.Audio;
using AudioGame.Audio.FMOD;
using AudioGame.Environment;
using AudioGame.Environment.Buttons.ScriptableObjects;
using AudioGame.Environment.Data;
using AudioGame.Environment.Directions.ScriptableObjects;
using AudioGame.Environment.Graphs;
using AudioGame.Environment.Graphs.Nodes;
using AudioGame.Managers;
using AudioGame.Player;
using AudioGame.Steam;
using AudioGame.UI;
using AudioGame.UI.Menus;
using FMODUnity;
using GraphProcessor;
using UAP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace AudioGame.Example
{
    /// <summary>
    /// Does Unity's part for the game scene "Main": the start-up of the player, the scene's objects built from
    /// the project's classes with their fields set as the scene file would set them, and the player's commands
    /// sent as input actions.
    /// </summary>
    public static class MainScene
    {
        /// <summary>
        /// Seconds of frames run after every command.
        /// </summary>
        public const float SecondsPerCommand = 3f;

        /// <summary>
        /// These are set while Build runs and stay null until then. Another Build assigns them
        /// again.
        /// </summary>
        public static GameManager GameManager { get; private set; }
        public static InputManager InputManager { get; private set; }
        public static FMODAudioManager AudioManager { get; private set; }
        public static NodeGraph Graph { get; private set; }
        public static ListenController Player { get; private set; }
        public static Area Hall { get; private set; }
        public static Area Corridor { get; private set; }
        public static Area Exit { get; private set; }
        public static Menu GameOverMenu { get; private set; }
        public static PauseMenu PauseMenu { get; private set; }

        /// <summary>
        /// What the player does at start-up, before the first scene: the locales, the FMOD banks' events and the
        /// [RuntimeInitializeOnLoadMethod] methods.
        /// </summary>
        public static void StartUp()
        {
            // ProjectLocale takes Locales[0], which is this English locale only when the list was
            // empty before this call.
            LocalizationSettings.AvailableLocales.Locales.Add(new Locale("en"));
            LocalizationSettings.ProjectLocale = LocalizationSettings.AvailableLocales.Locales[0];
            LocalizationSettings.AvailableLocales.Locales.Add(new Locale("pt-BR"));
            // {0.Item1} reads Item1 of argument 0, such as a LocalizedObject. Both locales use the
            // same table, key and placeholder.
            LocalizationSettings.StringDatabase.SetEntry("Debug", "en", "SkipingEvent", "[{0.Item1}] Skipping the current event");
            LocalizationSettings.StringDatabase.SetEntry("Debug", "pt-BR", "SkipingEvent", "[{0.Item1}] Pulando o evento atual");

            // "start_game" is the startParameter given to the audio manager in Build, and
            // "lamp_taken" is the parameter that the Lamp's option condition tests.
            foreach (string name in new[] { "terrain", "rubro", "dist_rubro", "gameOver", "start_game", "lamp_taken" })
            {
                RuntimeManager.DeclareGlobalParameter(name);
            }

            // The snapshot's labelled parameter "Pause" lists Out at index 0 and In at index 1.
            // setParameterByIDWithLabel turns a label into that index and gives ERR_INVALID_PARAM
            // for any other label.
            RuntimeManager.DeclareEvent("snapshot:/Pause", 0, null, null, ("Pause", new[] { "Out", "In" }));
            RuntimeManager.DeclareBus("bus:/Music_Master/Examples");
            RuntimeManager.DeclareEvent("event:/UI/Music Sample", 2, "bus:/Music_Master/Examples");
            // The entry has no bank, so getSoundInfo finds "rubro_hint" without any bank being
            // loaded.
            RuntimeManager.DeclareAudioTable(null, "rubro_hint");
            RuntimeManager.DeclareEvent("event:/Ambience/Rubro Hint", 0, "bus:/Areas", "rubro_hint");
            // Lengths are seconds of unpaused playback. getPlaybackState reports PLAYING until a
            // length has passed. For example, a Hall description started by a command (4 s) is
            // still playing when that command's 3 seconds of frames end.
            var events = new (string path, float length)[]
            {
                ("event:/Hall/Description", 4), ("event:/Hall/Exit", 2), ("event:/Hall/Lamp", 2), ("event:/Hall/Guard", 3),
                ("event:/Corridor/Description", 4), ("event:/Corridor/Back", 2), ("event:/Corridor/Forward", 2),
                ("event:/Exit/Description", 3), ("event:/Exit/Friend", 3), ("event:/UI/Orientation", 1.5f),
                ("event:/UI/Confirm", 0.5f), ("event:/Rubro/Intro", 3), ("event:/Rubro/Escape", 2),
                ("event:/Rubro/Defeat", 3), ("event:/Rubro/Steps", 4),
            };
            foreach (var (path, length) in events)
            {
                // Each area event gets these same five unlabelled parameters on "bus:/Areas".
                // setParameterByName succeeds for these names and returns ERR_EVENT_NOTFOUND for
                // any other name.
                RuntimeManager.DeclareEvent(path, length, "bus:/Areas", null, ("skip", null), ("Interacting", null),
                    ("arrived", null), ("global_direction", null), ("player_direction", null));
            }

            // This runs last, so any initializer that reads the locales or FMOD declarations above
            // finds them in place.
            Host.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad);
        }

        /// <summary>
        /// Opens the scene "Main" and builds its objects; they wake when it is built, and start on the first frame.
        /// </summary>
        public static void Load()
        {
            Host.OpenScene("Main");
            Host.Build(Build);
        }

        /// <summary>
        /// Sends a typed command as the matching input action to every active PlayerInput, then runs a few
        /// seconds of frames. Returns false for an unknown command.
        /// </summary>
        public static bool Send(string command)
        {
            // Splits on spaces and drops empty entries, so "  wait   2 " becomes ["wait", "2"]. A
            // blank line has no words: it counts as known, presses nothing and runs no frames.
            string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            // The list is collected once per command, and PlayerInputs whose input is inactive are
            // skipped. Both the UI and the player carry a wired PlayerInput, so a press reaches
            // each one that is active.
            var inputs = UnityEngine.Object.FindObjectsOfType<PlayerInput>().Where(input => input.inputIsActive).ToList();
            // The word is lowered before matching, so "Confirm" and "confirm" pick the same case.
            // An unknown word returns false before any frames run.
            switch (words[0].ToLowerInvariant())
            {
                case "left":
                case "right":
                    inputs.ForEach(input => input.Press("Move", new Vector2(words[0] == "left" ? -1 : 1, 0)));
                    break;
                case "next":
                case "previous":
                    inputs.ForEach(input => input.Press("MoveFromGraph", new Vector2(words[0] == "previous" ? -1 : 1, 0)));
                    break;
                case "confirm":
                    // Confirm and Direction Hint both end in InputManager.OnInteract (see Wire).
                    inputs.ForEach(input => input.Press("Confirm"));
                    break;
                case "hint":
                    inputs.ForEach(input => input.Press("Direction Hint"));
                    break;
                // Go is wired to InputManager.OnConfirm, not to OnInteract.
                case "go":
                    inputs.ForEach(input => input.Press("Go"));
                    break;
                case "pause":
                    inputs.ForEach(input => input.Press("Pause"));
                    break;
                // Only the UI's PlayerInput is wired for Back, so this press reaches the UI's
                // handler and not the player's.
                case "back":
                    inputs.ForEach(input => input.Press("Back"));
                    break;
                case "quit":
                    inputs.ForEach(input => input.Press("Quit"));
                    break;
                case "wait":
                    // Presses nothing. "wait 2.5" runs 2.5 seconds, while "wait" or an unparsable
                    // number runs 1 second. The number is parsed with the current culture. It
                    // returns early, so SecondsPerCommand is not added on top.
                    Host.RunSeconds(words.Length > 1 && float.TryParse(words[1], out float seconds) ? seconds : 1);
                    return true;
                default:
                    return false;
            }

            // Every pressed command gets the same 3 seconds. That covers the 0.5–3 s clips but not
            // the 4 s descriptions.
            Host.RunSeconds(SecondsPerCommand);
            return true;
        }

        private static void Build()
        {
            // GameManager comes first because the input manager and the audio manager both take
            // it.
            GameManager = Host.CreateAsset<GameManager>();
            InputManager = Host.CreateAsset<InputManager>(asset => asset.Set("gameManager", GameManager));
            // The pause group "Areas" matches the last part of "bus:/Areas", where every area
            // event was declared. The mapping ties the "Music" setting to the music sample on its
            // example bus.
            AudioManager = Host.CreateAsset<FMODAudioManager>(asset => asset
                .Set("gameManager", GameManager)
                .Set("pauseEvent", Event("snapshot:/Pause"))
                .Set("pauseGroups", new List<string> { "Areas" })
                .Set("startParameter", "start_game")
                .Set("startValue", 1f)
                .Set("mixerGroupMapping", new List<MixerGroupMapping>
                {
                    new MixerGroupMapping { settingsName = "Music", groupName = "Music", eventReference = Event("event:/UI/Music Sample") },
                }));

            // The tag lets Camera.main find this camera, and its StudioListener gives FMOD a
            // listener position.
            new GameObject("Main Camera", typeof(Camera), typeof(StudioListener)) { tag = "MainCamera" };
            new GameObject("Steam").AddComponent<SteamHelper>().Set("gameManager", GameManager);

            // The loading label is created inactive. The loader only holds a reference to it.
            var sceneLoader = new GameObject("Scene Loader").AddComponent<SceneLoaderManager>();
            GameObject loading = Label(sceneLoader.gameObject, "Loading", "Loading...");
            loading.SetActive(false);
            sceneLoader.Set("loadingIndicator", loading);

            // The areas must exist before BuildPlayer, which hands Hall, Corridor and Exit to
            // graph nodes and makes Hall the current area.
            BuildUI();
            BuildRubroUI();
            BuildAreas();
            BuildPlayer();
        }

        private static void BuildUI()
        {
            var ui = new GameObject("UI");
            var uiManager = ui.AddComponent<UIManager>();
            PauseMenu = Popup<PauseMenu>(ui, "Pause Menu", "Paused");
            GameOverMenu = Popup<Menu>(ui, "Game Over Menu", "Game over");
            uiManager.Set("gameManager", GameManager).Set("pauseMenu", PauseMenu).Set("gameOverMenu", GameOverMenu);
            // The UI's input gets Pause, Back and Quit. The player's input gets every action
            // except Back.
            Wire(ui.GetComponent<PlayerInput>(), "Pause", "Back", "Quit");
        }

        /// <summary>
        /// The popup root is deactivated before its components are added, so its Menu stays dormant
        /// until the root is activated. The close button's click calls that menu's Hide.
        /// </summary>
        private static T Popup<T>(GameObject ui, string name, string text) where T : Menu
        {
            var popup = Child(ui, name);
            popup.SetActive(false);
            popup.AddComponent<AccessibleUIGroupRoot>().m_PopUp = true;
            Label(popup, "Title", text);
            GameObject close = Child(popup, "CloseButton");
            close.AddComponent<Text>().text = "Close";
            close.AddComponent<AccessibleButton>();
            var menu = popup.AddComponent<T>();
            close.AddComponent<Button>().onClick.AddPersistentListener(menu.Hide);
            return menu;
        }

        private static void BuildRubroUI()
        {
            // Each timer panel starts hidden, with a Label showing the timer's name and a Value
            // that starts empty.
            var rubroUI = new GameObject("Rubro UI") { tag = "RubroUI" };
            foreach (string timer in new[] { "Movement Timer", "Chase Timer" })
            {
                GameObject panel = Child(rubroUI, timer);
                panel.SetActive(false);
                Label(panel, "Label", timer);
                Label(panel, "Value", string.Empty);
            }
        }

        private static void BuildAreas()
        {
            var areas = Child(new GameObject("Level"), "Areas");
            // One GenericFMODData is shared by every area's FMODEventRef and by Rubro's.
            var generic = Host.CreateAsset<GenericFMODData>(asset =>
            {
                asset.OrientationTag = Event("event:/UI/Orientation");
                asset.RubroIntro = Event("event:/Rubro/Intro");
                asset.RubroEscape = Event("event:/Rubro/Escape");
                asset.PlayerDefeated = Event("event:/Rubro/Defeat");
                asset.ConfirmationSound = Event("event:/UI/Confirm");
            });

            // The areas sit 10 units apart along z: Hall at 0, Corridor at 10, Exit at 20.
            Hall = NewArea(areas, "Hall", new Vector3(0, 0, 0), TerrainType.STONE, generic);
            Corridor = NewArea(areas, "Corridor", new Vector3(0, 0, 10), TerrainType.WOOD, generic);
            Exit = NewArea(areas, "Exit", new Vector3(0, 0, 20), TerrainType.GRAVEL, generic);

            // Transition searches for a direction child that NewArea created, so these lists come
            // after the three NewArea calls. Only the Lamp carries a condition (lamp_taken
            // compared with 0 by EQUAL). The Guard's conditions list is empty.
            Elements(Hall).AddRange(new[]
            {
                Description("event:/Hall/Description"),
                Transition(Hall, "Front", "event:/Hall/Exit", Corridor, 0),
                Interaction(Hall, InteractableElementType.ITEM, "Lamp", "event:/Hall/Lamp",
                    new FMODOptionCondition { parameter = "lamp_taken", comparison = ComparisonEnum.EQUAL, target = 0 }),
                Interaction(Hall, InteractableElementType.NPC, "Guard", "event:/Hall/Guard"),
            });

            Elements(Corridor).AddRange(new[]
            {
                Description("event:/Corridor/Description"),
                Transition(Corridor, "Front", "event:/Corridor/Forward", Exit, 0),
                Transition(Corridor, "Back", "event:/Corridor/Back", Hall, 2),
            });
            // The ground child sits at local z 2, so in world space it is at z 12.
            Child(Corridor.gameObject, "Ground").transform.localPosition = new Vector3(0, 0, 2);
            // Corridor is the only area given canSpawnRubro and the Rubro and hint prefabs, and
            // both prefabs are created here.
            Corridor.Set("canSpawnRubro", true).Set("rubroPrefab", RubroPrefab(generic)).Set("rubroHintPrefab", HintPrefab());

            Elements(Exit).AddRange(new[]
            {
                Description("event:/Exit/Description"),
                Interaction(Exit, InteractableElementType.NPC, "Friend", "event:/Exit/Friend"),
            });
            // Exit is the only area marked final, and its credits item holds the Credits scene
            // path.
            Exit.Set("isFinalArea", true).Set("creditsScene", new OpenSceneItem
            {
                sceneReference = new SceneReference { ScenePath = "Assets/Scenes/Credits.unity" },
            });
        }

        /// <summary>
        /// An area with its own director (the graph's arrival) and its ways out.
        /// </summary>
        private static Area NewArea(GameObject parent, string name, Vector3 position, TerrainType terrain, GenericFMODData generic)
        {
            GameObject go = Child(parent, name);
            go.transform.localPosition = position;
            // The area's own director runs 1 second. Each direction child gets a director of 2
            // seconds.
            Director(go, 1);

            // Transition later picks one of these children by name. In this scene only Front and
            // Back are used.
            foreach (string direction in new[] { "Front", "Right", "Back", "Left" })
            {
                Director(Child(go, direction), 2);
            }

            // This is the only FMODEventRef under the area, so Elements reaches this one. The
            // interaction children added later carry StudioEventEmitters instead.
            Child(go, "Audio").AddComponent<FMODEventRef>().Set("genericFMODData", generic);
            return go.AddComponent<Area>().Set("terrainType", terrain);
        }

        private static GameObject RubroPrefab(GenericFMODData generic)
        {
            GameObject rubro = Host.CreatePrefab("Rubro");
            // Rubro's 2-second timeline gets one audio track and two animation tracks.
            var timeline = (TimelineAsset)Director(rubro, 2).playableAsset;
            timeline.CreateTrack<AudioTrack>();
            timeline.CreateTrack<AnimationTrack>();
            timeline.CreateTrack<AnimationTrack>();
            // Rubro's own FMODEventRef gets one NPC element, whose interaction object is the Steps
            // emitter playing "event:/Rubro/Steps".
            var audio = Child(rubro, "Audio").AddComponent<FMODEventRef>().Set("genericFMODData", generic);
            var steps = Child(rubro, "Steps").AddComponent<StudioEventEmitter>();
            steps.EventReference = Event("event:/Rubro/Steps");
            ((List<FMODEvent>)audio.Get("interactionElements")).Add(new FMODEvent
            {
                EventType = InteractableElementType.NPC,
                EventData = new FMODNpcData { InteractionObject = steps },
            });
            // The time values are passed as doubles (40, 10, 15, 10, 60) and distanceToEscape as
            // the int 1.
            rubro.AddComponent<RubroBehaviour>().Set("audioRef", audio)
                .Set("timeRemaining", 40.0).Set("timeIncrement", 10.0).Set("timeToStartMoving", 15.0)
                .Set("timeToMove", 10.0).Set("timeToEscape", 60.0).Set("distanceToEscape", 1);
            return rubro;
        }

        private static GameObject HintPrefab()
        {
            GameObject hint = Host.CreatePrefab("Rubro Hint");
            // The hint plays "event:/Ambience/Rubro Hint", which StartUp declared with the
            // "rubro_hint" table key.
            hint.AddComponent<FMODIdleBehavior>().eventRef = Event("event:/Ambience/Rubro Hint");
            return hint;
        }

        private static void BuildPlayer()
        {
            var player = new GameObject("Player", typeof(Animator));
            player.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
            Graph = Host.CreateAsset<NodeGraph>(graph => graph.name = "Level Graph");
            // Nodes are made in Hall, Corridor, Exit order, so nodes[0], [1] and [2] stand for
            // those areas. Each node is named after its area and added to the graph.
            var nodes = new[] { Hall, Corridor, Exit }.Select(area =>
            {
                var node = new AreaNode { AreaObject = area };
                node.SetCustomName(area.name);
                Graph.AddNode(node);
                Graph.NotifyNodeChanged(node);
                return node;
            }).ToList();
            // Hall's node is the initial one, matching the player's currentArea below.
            nodes[0].Set("initial", true);
            // Hall's front port leads to Corridor and its left port to Exit. Corridor and Exit get
            // no outgoing links here.
            Graph.Connect(Port(nodes[0].outputPorts, "front"), Port(nodes[1].inputPorts, "source"));
            Graph.Connect(Port(nodes[0].outputPorts, "left"), Port(nodes[2].inputPorts, "source"));
            player.AddComponent<SceneGraphBehaviour>().graph = Graph;

            // The player gets two move directions, two selection directions, two interact buttons,
            // and one orientation clip for each of the four directions.
            Player = player.AddComponent<ListenController>();
            Player.Set("inputManager", InputManager).Set("gameManager", GameManager).Set("currentArea", Hall)
                .Set("moveDirections", new List<MoveDirection> { Host.CreateAsset<LeftDirection>(), Host.CreateAsset<RightDirection>() })
                .Set("directionWays", new List<SelectionDirection> { Host.CreateAsset<BackwardDirection>(), Host.CreateAsset<ForwardDirection>() })
                .Set("interactButtons", new List<InteractButton> { Host.CreateAsset<ConfirmButton>(), Host.CreateAsset<DirectionHintButton>() })
                .Set("orientations", new[] { "front", "right", "back", "left" }
                    .Select(direction => new OrientationDirection { direction = direction, audio = AudioClip.Create("Direction " + direction, 1) }).ToList());
            ((LocalizedString)Player.Get("debugLocalizedString")).TableReference = "Debug";
            Wire(player.GetComponent<PlayerInput>(), "Move", "Confirm", "Direction Hint", "MoveFromGraph", "Go", "Pause", "Quit");
        }

        /// <summary>
        /// Wires a PlayerInput's actions to the InputManager's handlers, as the inspector would.
        /// </summary>
        private static void Wire(PlayerInput input, params string[] actions)
        {
            // The lambdas read the static InputManager when an action fires, not when it is wired.
            var handlers = new Dictionary<string, UnityEngine.Events.UnityAction<InputAction.CallbackContext>>
            {
                ["Move"] = context => InputManager.OnMove(context),
                ["Confirm"] = context => InputManager.OnInteract(context),
                ["Direction Hint"] = context => InputManager.OnInteract(context),
                ["MoveFromGraph"] = context => InputManager.OnMoveFromGraph(context),
                ["Go"] = context => InputManager.OnConfirm(context),
                ["Pause"] = context => InputManager.OnPause(context),
                ["Back"] = context => InputManager.OnBackOrCancel(context),
                ["Quit"] = context => InputManager.OnCloseApplication(context),
            };
            foreach (string action in actions)
            {
                // An action name missing from the table throws KeyNotFoundException.
                input.AddActionEvent(action, handlers[action]);
            }
        }

        /// <summary>
        /// Passing true lets the search include inactive children, so the Audio child's
        /// FMODEventRef is found even while it is inactive.
        /// </summary>
        private static List<FMODEvent> Elements(Area area) => (List<FMODEvent>)area.GetComponentInChildren<FMODEventRef>(true).Get("interactionElements");

        private static FMODEvent Description(string path)
        {
            return new FMODEvent { EventType = InteractableElementType.DESCRIPTION, EventData = new FMODDescriptionData { DescriptionEvent = Event(path) } };
        }

        private static FMODEvent Transition(Area area, string direction, string path, Area destination, int index)
        {
            // TransitionObject is the director on the area's direct child whose name equals the
            // direction. First throws InvalidOperationException if no such child exists.
            return new FMODEvent
            {
                EventType = InteractableElementType.TRANSITION,
                EventData = new FMODTransitionData
                {
                    OptionEvent = Event(path),
                    TransitionObject = Enumerable.Range(0, area.transform.childCount).Select(area.transform.GetChild).First(child => child.name == direction).GetComponent<PlayableDirector>(),
                    DestinationArea = destination,
                    TransitionIndex = index,
                },
            };
        }

        private static FMODEvent Interaction(Area area, InteractableElementType type, string name, string path, params FMODOptionCondition[] conditions)
        {
            var emitter = Child(area.gameObject, name).AddComponent<StudioEventEmitter>();
            // An NPC gets FMODNpcData and any other type gets FMODItemData. Both use a new child
            // emitter named after the element.
            FMODEventData data = type == InteractableElementType.NPC
                ? new FMODNpcData { OptionEvent = Event(path), InteractionObject = emitter }
                : new FMODItemData { OptionEvent = Event(path), InteractionObject = emitter };
            // With no conditions passed, the conditions list is empty rather than null.
            return new FMODEvent { EventType = type, EventData = data, Conditions = conditions.ToList() };
        }

        /// <summary>
        /// The timeline's duration sets how long the director plays. Because playOnAwake is false,
        /// it plays only when started.
        /// </summary>
        private static PlayableDirector Director(GameObject go, float seconds)
        {
            var director = go.AddComponent<PlayableDirector>();
            director.playOnAwake = false;
            var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.duration = seconds;
            director.playableAsset = timeline;
            return director;
        }

        /// <summary>
        /// First throws InvalidOperationException when no port has that field name.
        /// </summary>
        private static NodePort Port(List<NodePort> ports, string field) => ports.First(port => port.fieldName == field);

        /// <summary>
        /// Only the path is set, and the GUID is left at its default.
        /// </summary>
        private static EventReference Event(string path) => new EventReference { Path = path };

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            // worldPositionStays false keeps the child's local position at zero, so it starts at
            // the parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        private static GameObject Label(GameObject parent, string name, string text)
        {
            GameObject label = Child(parent, name);
            // Every label pairs a Text with an AccessibleLabel.
            label.AddComponent<Text>().text = text;
            label.AddComponent<AccessibleLabel>();
            return label;
        }
    }
}
