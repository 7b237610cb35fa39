/*
 * Exercises area navigation, menus, localization, scene loading and small Unity helpers through a
 * scripted game host. Each test resets or starts the game with Game, then drives it by sending
 * named commands to MainScene or by advancing Host's clock. It then reads back what was announced
 * through Game.Heard() and the resulting object state. Game.Heard() is also called with its result
 * thrown away, so that a later check only sees what the following steps produced. Private helpers
 * build settings menus, language buttons and a scene loader inside Host.Build, then step one frame
 * before handing the objects back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AudioGame.Audio;
using AudioGame.Environment.Data;
using AudioGame.Environment.Directions.ScriptableObjects;
using AudioGame.Environment.Graphs;
using AudioGame.Environment.Graphs.Configurations;
using AudioGame.Environment.Graphs.Nodes;
using AudioGame.Example;
using AudioGame.Managers;
using AudioGame.Mobile;
using AudioGame.UI;
using AudioGame.UI.DebugDev;
using AudioGame.UI.Menus;
using AudioGame.UnityExtensions;
using FMODUnity;
using GraphProcessor;
using StarterAssets;
using UAP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace AudioGame.Tests
{
    public class NavigationUiTests
    {
        [Fact]
        public void NextAndPreviousAnnounceGraphExitsAndGoMovesTheCurrentNode()
        {
            Game.Start();
            // Drains the start-up announcements, so the first Contains check can only match what
            // "next" produces.
            Game.Heard();
            var nodes = MainScene.Graph.nodes;

            // Each "next" moves the offer one exit along: from the first node the front exit comes
            // first, then the left one. "go" follows the last offered exit, which the test expects
            // to be nodes[2].
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction front", Game.Heard());
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction left", Game.Heard());
            MainScene.Send("go");
            Assert.Same(nodes[2], MainScene.Player.CurrentAreaNode);

            // At nodes[2] the only offer is the way back, and Player.BackDestination points at
            // nodes[0], the node just left, so "go" returns there.
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction back", Game.Heard());
            Assert.Same(nodes[0], MainScene.Player.BackDestination.destination);
            MainScene.Send("go");
            Assert.Same(nodes[0], MainScene.Player.CurrentAreaNode);
        }

        /// <summary>
        /// The rows pair a final choice with the area whose timeline must play and the node index
        /// reached. Ending on back leads to Hall at nodes[0]; ending on front leads to Corridor at
        /// nodes[1].
        /// </summary>
        [Theory]
        [InlineData(true, "Hall", 0)]
        [InlineData(false, "Corridor", 1)]
        public void AtAMiddleNodeBothWaysOfferTheWayBackAndGoTakesTheLatestChoice(bool previous, string area, int node)
        {
            Game.Start();
            var nodes = MainScene.Graph.nodes;
            // Links nodes[2]'s front output port to nodes[1]'s source input, so nodes[2] gets a
            // forward exit besides the way back.
            MainScene.Graph.Connect(nodes[2].outputPorts.First(p => p.fieldName == "front"), nodes[1].inputPorts.First(p => p.fieldName == "source"));
            // With nothing chosen at nodes[0], "previous" offers the last exit, which leads to
            // nodes[2], the node that now has both ways.
            MainScene.Send("previous");
            MainScene.Send("go");
            Game.Heard();

            // "next" cycles front, back, front; the optional "previous" then steps one back to the
            // back exit, so "go" takes whichever was offered most recently.
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction front", Game.Heard());
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction back", Game.Heard());
            MainScene.Send("next");
            Assert.Contains("[Audio] play Direction front", Game.Heard());
            if (previous)
            {
                MainScene.Send("previous");
                Assert.Contains("[Audio] play Direction back", Game.Heard());
            }
            MainScene.Send("go");

            Assert.Contains("[Timeline] play " + area, Game.Heard());
            Assert.Same(nodes[node], MainScene.Player.CurrentAreaNode);
        }

        /// <summary>
        /// After "next" and "go" the player is in the Corridor, where "previous" still offers the
        /// way back. The first "go" returns to the Hall. The second "go" at the new node must do
        /// nothing, because no exit is chosen yet, so no timeline plays and the node stays
        /// nodes[0].
        /// </summary>
        [Fact]
        public void AtADeadEndPreviousOffersTheWayBackAndANewNodeStartsWithNothingChosen()
        {
            Game.Start();
            MainScene.Send("next");
            MainScene.Send("go");
            Game.Heard();

            MainScene.Send("previous");
            Assert.Contains("[Audio] play Direction back", Game.Heard());
            MainScene.Send("go");
            Assert.Contains("[Timeline] play Hall", Game.Heard());
            MainScene.Send("go");

            Assert.DoesNotContain("[Timeline] play", Game.Heard());
            Assert.Same(MainScene.Graph.nodes[0], MainScene.Player.CurrentAreaNode);
        }

        /// <summary>
        /// The true row deactivates and reactivates the Corridor object before moving, and still
        /// expects its arrival timeline and the node change.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GoToTheCorridorPlaysItsArrivalAndMovesTheNode(bool reenabled)
        {
            Game.Start();
            if (reenabled)
            {
                MainScene.Corridor.gameObject.SetActive(false);
                MainScene.Corridor.gameObject.SetActive(true);
            }
            Game.Heard();

            MainScene.Send("next");
            MainScene.Send("go");

            Assert.Contains("[Timeline] play Corridor", Game.Heard());
            Assert.Same(MainScene.Graph.nodes[1], MainScene.Player.CurrentAreaNode);
        }

        /// <summary>
        /// The second transition starts only after two simulated seconds. The list must hold each
        /// label once and in order, so neither callback may fire for the other transition.
        /// </summary>
        [Fact]
        public void EachTransitionRunsOnlyItsOwnCallback()
        {
            Game.Start();
            var finished = new List<string>();

            MainScene.Corridor.PlayTransition(_ => finished.Add("first"));
            Host.RunSeconds(2);
            MainScene.Corridor.PlayTransition(_ => finished.Add("second"));
            Host.RunSeconds(2);

            Assert.Equal(new[] { "first", "second" }, finished);
        }

        /// <summary>
        /// Builds a three-node graph apart from the scene: a's front exit leads to b and its right
        /// exit to c. From nothing chosen, successive forward calls give b, c, then wrap back to b.
        /// A backward call from b, the first exit, goes to c, the last, and is announced as the
        /// right direction.
        /// </summary>
        [Fact]
        public void ForwardWrapsPastTheLastExitAndBackwardGoesFromTheFirstToTheLast()
        {
            Game.Start(1);
            // Reads the player's private orientations list through the Get helper, so the
            // direction objects are called with the player's own list instance.
            var orientations = (List<OrientationDirection>)MainScene.Player.Get("orientations");
            var graph = Host.CreateAsset<NodeGraph>();
            AreaNode a = new AreaNode(), b = new AreaNode(), c = new AreaNode();
            new[] { a, b, c }.ToList().ForEach(graph.AddNode);
            graph.Connect(a.outputPorts.First(p => p.fieldName == "front"), b.inputPorts.First(p => p.fieldName == "source"));
            graph.Connect(a.outputPorts.First(p => p.fieldName == "right"), c.inputPorts.First(p => p.fieldName == "source"));
            var forward = Host.CreateAsset<ForwardDirection>();
            // Clears the player's choice so the first InformOrientation call starts with nothing
            // selected.
            MainScene.Player.SelectedDestination = default;

            Assert.Same(b, forward.InformOrientation(a, MainScene.Player, orientations).destination);
            Assert.Same(c, forward.InformOrientation(a, MainScene.Player, orientations).destination);
            Assert.Same(b, forward.InformOrientation(a, MainScene.Player, orientations).destination);
            Assert.Same(c, Host.CreateAsset<BackwardDirection>().InformOrientation(a, MainScene.Player, orientations).destination);
            Assert.Contains("[Audio] play Direction right", Game.Heard());
        }

        /// <summary>
        /// Scene refs list the three areas in node order with their scene objects. Renaming the
        /// Hall node to "Lobby" and notifying the graph must rename its ref. Removing the Exit node
        /// must drop its ref, leaving two entries.
        /// </summary>
        [Fact]
        public void GraphChangesKeepSceneRefsOfTheAreas()
        {
            Game.Start(1);
            NodeGraph graph = MainScene.Graph;
            var refs = graph.sceneObjectRefs;
            Assert.Equal(new[] { "Hall", "Corridor", "Exit" }, refs.Select(r => r.name));
            Assert.Equal(new Object[] { MainScene.Hall, MainScene.Corridor, MainScene.Exit }, refs.Select(r => r.gameObject));

            var hall = (AreaNode)refs[0].node;
            hall.LastName = "Hall";
            hall.SetCustomName("Lobby");
            graph.NotifyNodeChanged(hall);
            graph.RemoveNode(refs[2].node);
            Assert.Equal(new[] { "Lobby", "Corridor" }, refs.Select(r => r.name));
        }

        /// <summary>
        /// LookupReferences binds a node to the scene object whose ref has the same name as the
        /// node's custom name. The second half builds an AreaSceneNode from the Exit object and
        /// expects that adding it and notifying the change appends a ref for that object at the
        /// end.
        /// </summary>
        [Fact]
        public void LookupReferencesBindsTheSceneAreaToTheNodeOfTheSameName()
        {
            Game.Start(1);
            var graph = Host.CreateAsset<NodeGraph>();
            var node = new AreaNode();
            node.SetCustomName("Corridor");
            graph.AddNode(node);
            graph.sceneObjectRefs.Add(new AudioGame.Environment.Graphs.SceneReference { name = "Corridor", gameObject = MainScene.Corridor });
            graph.LookupReferences();
            Assert.Same(MainScene.Corridor, node.AreaObject);

            var sceneNode = new AreaSceneNode();
            Assert.True(sceneNode.InitializeNodeFromObject(MainScene.Exit));
            sceneNode.SetCustomName("Exit scene");
            graph.AddNode(sceneNode);
            graph.NotifyNodeChanged(sceneNode);
            Assert.Same(MainScene.Exit, graph.sceneObjectRefs.Last().gameObject);
        }

        /// <summary>
        /// With no asset and no name, the name is BaseGraph. Otherwise the asset name is used
        /// unless a name is set, and the path is
        /// Assets/Resources/ScriptableObjects/Graphs/&lt;name&gt;.asset unless a path is given. For
        /// example, the third row sets name Level over asset Cave, giving Level.asset.
        /// </summary>
        [Theory]
        [InlineData(null, null, null, "BaseGraph", "Assets/Resources/ScriptableObjects/Graphs/BaseGraph.asset")]
        [InlineData("Cave", null, null, "Cave", "Assets/Resources/ScriptableObjects/Graphs/Cave.asset")]
        [InlineData("Cave", "Level", null, "Level", "Assets/Resources/ScriptableObjects/Graphs/Level.asset")]
        [InlineData("Cave", null, "Graphs/Other.asset", "Cave", "Graphs/Other.asset")]
        public void NodeGraphConfigNamesAndPaths(string asset, string name, string path, string expectedName, string expectedPath)
        {
            Game.Reset();
            var config = ScriptableObject.CreateInstance<NodeGraphConfig>();
            config.graphAsset = asset == null ? null : Host.CreateAsset<NodeGraph>(g => g.name = asset);
            config.GraphName = name;
            config.GraphPath = path;
            Assert.Equal(expectedName, config.GraphName);
            Assert.Equal(expectedPath, config.GraphPath);
        }

        /// <summary>
        /// Builds a Menu named Settings with populateValuesFromPrefs on and an optional middleware
        /// source, holding a group named Voices with a 0–100 slider set to initial. The group name
        /// matches the PlayerPrefs key the tests use, "Voices". The one stepped frame comes before
        /// the slider is returned, so its filled value is what callers read.
        /// </summary>
        private static Slider SettingsMenu(out Menu menu, bool middleware = false, float initial = 100)
        {
            Slider slider = null;
            Menu built = null;
            Host.Build(() =>
            {
                built = new GameObject("Settings").AddComponent<Menu>().Set("populateValuesFromPrefs", true).Set("loadVolumesFromMiddleware", middleware);
                var group = new GameObject("Voices");
                group.transform.SetParent(built.transform, false);
                slider = new GameObject("Slider").AddComponent<Slider>();
                slider.transform.SetParent(group.transform, false);
                slider.maxValue = 100;
                slider.value = initial;
            });
            Host.Step(1);
            menu = built;
            return slider;
        }

        /// <summary>
        /// Prefs hold 40, so the built slider starts at 40 and the menu is clean. Moving it marks
        /// the menu dirty, and SaveAllSettings writes 70 to prefs. DiscardAllChanges restores 70
        /// over the unsaved 10. The test then expects ShowIfChanged to activate the given inactive
        /// dialog and keep the menu open.
        /// </summary>
        [Fact]
        public void SettingsMenuFillsMarksDirtySavesDiscardsAndAsksOnLeaving()
        {
            Game.Start(1);
            PlayerPrefs.SetFloat("Voices", 40);
            Slider slider = SettingsMenu(out Menu menu);
            Assert.Equal(40, slider.value);
            Assert.False(menu.IsDirty);

            slider.value = 70;
            Assert.True(menu.IsDirty);
            menu.SaveAllSettings();
            Assert.Equal(70, PlayerPrefs.GetFloat("Voices"));
            slider.value = 10;
            menu.DiscardAllChanges();
            Assert.Equal(70, slider.value);

            var dialog = new GameObject("Dialog");
            dialog.SetActive(false);
            menu.ShowIfChanged(dialog);
            Assert.True(dialog.activeSelf);
            Assert.True(menu.gameObject.activeSelf);
        }

        /// <summary>
        /// Visit builds a fresh Settings menu with a Player Name group holding an input field and
        /// steps a frame, like a new visit to the screen. Saving after typing stores the text under
        /// the group's name, and a second Visit fills its new field from that key.
        /// </summary>
        [Fact]
        public void SaveStoresATextFieldAndTheNextVisitFillsIt()
        {
            Game.Start(1);
            InputField Visit()
            {
                InputField field = null;
                Host.Build(() =>
                {
                    var group = new GameObject("Player Name");
                    group.transform.SetParent(new GameObject("Settings").AddComponent<Menu>().Set("populateValuesFromPrefs", true).transform, false);
                    field = new GameObject("Field").AddComponent<InputField>();
                    field.transform.SetParent(group.transform, false);
                });
                Host.Step(1);
                return field;
            }

            InputField first = Visit();
            first.text = "Ana";
            first.GetComponentInParent<Menu>().SaveAllSettings();

            Assert.Equal("Ana", PlayerPrefs.GetString("Player Name"));
            Assert.Equal("Ana", Visit().text);
        }

        /// <summary>
        /// Rows: with no saved prefs but the middleware flag on, the slider takes the bus volume
        /// 0.25, read as 25 on the 0–100 slider. Saved prefs of 40 win over the bus. With neither
        /// source, the slider keeps its initial 70.
        /// </summary>
        [Theory]
        [InlineData(false, true, 100, 25)]
        [InlineData(true, true, 100, 40)]
        [InlineData(true, false, 70, 70)]
        public void SettingsFillPrefersPrefsThenMiddlewareAndKeepsAMovedSlider(bool saved, bool middleware, float initial, float expected)
        {
            Game.Start(1);
            // Declares the Voices_Master bus at 0.25, the middleware value used when prefs are
            // empty.
            RuntimeManager.DeclareBus("bus:/Voices_Master", 0.25f);
            if (saved)
            {
                PlayerPrefs.SetFloat("Voices", 40);
            }

            Assert.Equal(expected, SettingsMenu(out _, middleware, initial).value);
        }

        /// <summary>
        /// A clean menu makes ShowIfChanged hide the menu itself. After Show and a change, the test
        /// finds exactly one scene object whose name starts with Dialog and expects it active, with
        /// the menu left open.
        /// </summary>
        [Fact]
        public void ShowIfChangedHidesACleanMenuAndCopiesAPrefabDialogForADirtyOne()
        {
            Game.Start(1);
            GameObject prefab = Host.CreatePrefab("Dialog");
            Slider slider = SettingsMenu(out Menu menu);
            menu.ShowIfChanged(prefab);
            Assert.False(menu.gameObject.activeSelf);

            menu.Show();
            slider.value = 50;
            menu.ShowIfChanged(prefab);
            Assert.True(Object.FindObjectsOfType<GameObject>().Single(g => g.name.StartsWith("Dialog")).activeInHierarchy);
            Assert.True(menu.gameObject.activeSelf);
        }

        /// <summary>
        /// The Credits button is wired through an OpenSceneItem. An empty scenePath loads the
        /// sceneReference's Credits scene, while a set scenePath loads Options instead. In both
        /// rows the afterLoadAction must have run within one simulated second.
        /// </summary>
        [Theory]
        [InlineData("", "Credits")]
        [InlineData("Assets/Scenes/Options.unity", "Options")]
        public void SceneItemLoadsItsSceneAndRunsTheAfterLoadAction(string scenePath, string loaded)
        {
            Game.Start(1);
            bool ran = false;
            var after = new UnityEvent();
            after.AddPersistentListener(() => ran = true);
            Host.Build(() =>
            {
                var item = new GameObject("Credits", typeof(Text), typeof(AccessibleButton)).GetComponent<AccessibleButton>();
                new GameObject("Menu").AddComponent<Menu>().Set("openSceneItems", new List<OpenSceneItem>
                {
                    new OpenSceneItem
                    {
                        menuItem = item, scenePath = scenePath, afterLoadAction = after,
                        sceneReference = new SceneReference { ScenePath = "Assets/Scenes/Credits.unity" },
                    },
                });
            });
            Object.FindObjectsOfType<AccessibleButton>().Single(b => b.name == "Credits").Interact();
            Host.RunSeconds(1);
            Assert.Equal(loaded, SceneManager.GetActiveScene().name);
            Assert.True(ran);
        }

        /// <summary>
        /// Registers the Selector entry for en and pt-BR in the Languages table with a {locale}
        /// placeholder. It then builds a button whose LocalizeStringEvent formats that entry with
        /// the locale for the given code, so the label follows the selected locale.
        /// </summary>
        private static Button LanguageButton(Transform parent, string code)
        {
            LocalizationSettings.StringDatabase.SetEntry("Languages", "en", "Selector", "Language: {locale}");
            LocalizationSettings.StringDatabase.SetEntry("Languages", "pt-BR", "Selector", "Idioma: {locale}");
            var go = new GameObject(code, typeof(Button), typeof(Text), typeof(AccessibleButton), typeof(LocalizeStringEvent));
            go.transform.SetParent(parent, false);
            var text = new LocalizedString { TableReference = "Languages", TableEntryReference = "Selector" };
            // The variable holds the Locale object itself, which the tests expect to render as its
            // display name, such as Portuguese (Brazil).
            text.Add("locale", new ObjectVariable { Value = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(code)) });
            go.GetComponent<LocalizeStringEvent>().StringReference = text;
            return go.GetComponent<Button>();
        }

        /// <summary>
        /// Sets CurrentUICulture for the duration of the action and restores the previous culture
        /// in finally, so a failing assertion does not leave the culture changed for later tests.
        /// </summary>
        private static void WithCulture(string culture, System.Action test)
        {
            CultureInfo system = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                test();
            }
            finally
            {
                CultureInfo.CurrentUICulture = system;
            }
        }

        /// <summary>
        /// Starting under en-US loads the Localized_EN_US bank. Selecting the pt-BR button must
        /// switch the selected locale and re-render the label in Portuguese. It must also announce
        /// both the label and the new language through UAP, and swap the EN_US bank for PT_BR.
        /// </summary>
        [Fact]
        public void SelectingALanguageChangesLocaleLabelScreenReaderAndFmodBank()
        {
            WithCulture("en-US", () =>
            {
                Game.Start(1);
                Assert.True(RuntimeManager.HasBankLoaded("Localized_EN_US"));
                var menu = new GameObject("Languages").AddComponent<LanguagesMenu>();
                Button button = LanguageButton(menu.transform, "pt-BR");

                menu.SelectLocale(button);
                Assert.Equal("pt-BR", LocalizationSettings.SelectedLocale.Identifier.Code);
                Assert.Equal("Idioma: Portuguese (Brazil)", button.GetComponent<Text>().text);
                string heard = Game.Heard();
                Assert.Contains("[UAP] Idioma: Portuguese (Brazil)", heard);
                Assert.Contains("[UAP] language: Portuguese", heard);
                Assert.True(RuntimeManager.HasBankLoaded("Localized_PT_BR"));
                Assert.False(RuntimeManager.HasBankLoaded("Localized_EN_US"));
            });
        }

        /// <summary>
        /// Rows: a pt-PT system with nothing saved selects pt-BR; an en-US system selects en; a
        /// saved en choice overrides a pt-PT system. The added locale and the saved key are set
        /// before the stepped frame.
        /// </summary>
        [Theory]
        [InlineData("pt-PT", null, "pt-BR", "Portuguese")]
        [InlineData("en-US", null, "en", "English")]
        [InlineData("pt-PT", "en", "en", "English")]
        public void StartupLocaleIsThePlayersElseTheSystemsWithPortugueseForcedToBrazilian(string system, string saved, string expected, string voice)
        {
            WithCulture(system, () =>
            {
                Game.StartUpOnly();
                // With pt-PT available, the first row still expects pt-BR, so a Portuguese system
                // locale is not taken as is.
                LocalizationSettings.AvailableLocales.Locales.Add(new Locale("pt-PT"));
                if (saved != null)
                {
                    PlayerPrefs.SetString("selected-locale", saved);
                }

                Host.Step(1);
                Assert.Equal(expected, LocalizationSettings.SelectedLocale.Identifier.Code);
                Assert.Contains("[UAP] language: " + voice, Game.Heard());
            });
        }

        /// <summary>
        /// An empty culture name gives the invariant culture, which matches no locale, so the game
        /// is expected to fall back to en and its EN_US bank.
        /// </summary>
        [Fact]
        public void WithNoSavedOrMatchingSystemLocaleTheGameStartsInTheProjectLocale()
        {
            WithCulture("", () =>
            {
                Game.Start(1);
                Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
                Assert.True(RuntimeManager.HasBankLoaded("Localized_EN_US"));
            });
        }

        /// <summary>
        /// A saved pt-BR choice exists, but a LanguagesMenu with clearPlayerLocale on makes the
        /// frame end in en, the en-US system locale. The button is relabelled with the en
        /// "Language: ..." entry.
        /// </summary>
        [Fact]
        public void ClearPlayerLocaleReturnsToTheSystemLocaleAndRelabels()
        {
            WithCulture("en-US", () =>
            {
                Game.StartUpOnly();
                PlayerPrefs.SetString("selected-locale", "pt-BR");
                var menu = new GameObject("Languages");
                Button button = LanguageButton(menu.transform, "pt-BR");
                menu.AddComponent<LanguagesMenu>().Set("clearPlayerLocale", true);

                Host.Step(1);
                Assert.Equal("en", LocalizationSettings.SelectedLocale.Identifier.Code);
                Assert.Equal("Language: Portuguese (Brazil)", button.GetComponent<Text>().text);
            });
        }

        /// <summary>
        /// Creates a SceneLoaderManager with an inactive Loading label that carries an
        /// AccessibleLabel, assigned as its loadingIndicator. The splash test expects its text to
        /// be announced during a load.
        /// </summary>
        private static SceneLoaderManager Loader()
        {
            var loader = new GameObject("Loader").AddComponent<SceneLoaderManager>();
            var loading = new GameObject("Loading", typeof(Text), typeof(AccessibleLabel));
            loading.GetComponent<Text>().text = "Loading...";
            loading.transform.SetParent(loader.transform, false);
            loading.SetActive(false);
            return loader.Set("loadingIndicator", loading);
        }

        /// <summary>
        /// The splash's Elements container is still inactive right after the build and becomes
        /// active after one frame. LoadNextScene must then announce Loading... and make Menu the
        /// active scene within a second.
        /// </summary>
        [Fact]
        public void SplashShowsItsElementsOnceLocalizedThenLoadsTheNextSceneAnnouncingLoading()
        {
            Game.StartUpOnly();
            Loader();
            GameObject container = null;
            SplashScreen splash = null;
            Host.Build(() =>
            {
                splash = new GameObject("Splash").AddComponent<SplashScreen>();
                container = new GameObject("Elements", typeof(Text));
                container.transform.SetParent(splash.transform, false);
                splash.Set("containerElements", container).Set("nextScene", new SceneReference { ScenePath = "Assets/Scenes/Menu.unity" });
            });
            Assert.False(container.activeSelf);
            Host.Step(1);
            Assert.True(container.activeSelf);

            splash.LoadNextScene();
            Host.RunSeconds(1);
            Assert.Contains("[UAP] Loading...", Game.Heard());
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// An empty path must end the load without errors or exceptions and leave Main active. The
        /// scenePath warning is logged only when Debug.isDebugBuild is true.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AnEmptyScenePathEndsTheLoadWithoutError(bool debugBuild)
        {
            Game.StartUpOnly();
            Debug.isDebugBuild = debugBuild;
            Loader().Load("");
            Host.RunSeconds(1);
            string heard = Game.Heard();
            Assert.DoesNotContain("[Error]", heard);
            Assert.DoesNotContain("[Exception]", heard);
            Assert.Equal(debugBuild, heard.Contains("[Warning] The 'scenePath' is required"));
            Assert.Equal("Main", SceneManager.GetActiveScene().name);
        }

        /// <summary>
        /// After one frame, UIBuildVersion activates its inactive Text child and writes "Beta: v"
        /// plus Application.version. Calling ChangeText again leaves the same text.
        /// </summary>
        [Fact]
        public void BuildVersionShowsTheLabelAndVersion()
        {
            Game.StartUpOnly();
            var version = new GameObject("Version");
            var text = new GameObject("Text", typeof(Text));
            text.transform.SetParent(version.transform, false);
            text.SetActive(false);
            version.AddComponent<UIBuildVersion>();
            Host.Step(1);
            Assert.True(text.activeSelf);
            Assert.Equal("Beta: v" + Application.version, text.GetComponent<Text>().text);
            version.GetComponent<UIBuildVersion>().ChangeText();
            Assert.Equal("Beta: v" + Application.version, text.GetComponent<Text>().text);
        }

        /// <summary>
        /// Each row first applies the opposite option and then the chosen one, so the result comes
        /// from the second call. Choice 0 leaves the joysticks active and the zones inactive;
        /// choice 1 gives the reverse.
        /// </summary>
        [Theory]
        [InlineData(0, true)]
        [InlineData(1, false)]
        public void ControlsSettingsSwitchesJoysticksAndTouchZones(int choice, bool joysticks)
        {
            Game.StartUpOnly();
            var sticks = new GameObject("Joysticks", typeof(UICanvasControllerInput), typeof(UIVirtualJoystick));
            var zones = new GameObject("Zones", typeof(UICanvasControllerInput), typeof(UIVirtualTouchZone));
            zones.SetActive(false);
            var settings = new GameObject("Controls", typeof(Dropdown)).AddComponent<UIControlsSettings>();
            settings.ChangeInputs(1 - choice);
            settings.ChangeInputs(choice);
            Assert.Equal(joysticks, sticks.activeSelf);
            Assert.Equal(!joysticks, zones.activeSelf);
        }

        /// <summary>
        /// Adding UITouchZone to an object with a RectTransform makes its own transform the
        /// containerRect. Its Image is disabled while the object stays active.
        /// </summary>
        [Fact]
        public void TouchZoneUsesItsOwnRectAndHidesItsImageOffMobile()
        {
            Game.StartUpOnly();
            var zone = new GameObject("Zone", typeof(RectTransform), typeof(Image)).AddComponent<UITouchZone>();
            Assert.Same(zone.transform, zone.containerRect);
            Assert.False(zone.GetComponent<Image>().enabled);
            Assert.True(zone.gameObject.activeSelf);
        }

        /// <summary>
        /// Application.isMobilePlatform is set before the components are added and the frame is
        /// stepped. Only the mobile row turns on neverAutoSwitchControlSchemes.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AutoSwitchOfControlSchemesIsTurnedOffOnMobileOnly(bool mobile)
        {
            Game.StartUpOnly();
            Application.isMobilePlatform = mobile;
            var input = new GameObject("Input", typeof(PlayerInput), typeof(MobileDisableAutoSwitchControls)).GetComponent<PlayerInput>();
            Host.Step();

            Assert.Equal(mobile, input.neverAutoSwitchControlSchemes);
        }

        /// <summary>
        /// pushLayers is 1 &lt;&lt; 8 = 256, so only layer 8 is in the mask. A non-kinematic body
        /// of mass 2 on layer 8, hit along (1, 0.2, 0), gains 0.55 along x. A kinematic body, layer
        /// 3 outside the mask, and a downward move of -0.5 each give zero. Vertical velocity stays
        /// 0 in every row.
        /// </summary>
        [Theory]
        [InlineData(false, 8, 0.2f, 0.55f)]
        [InlineData(true, 8, 0f, 0f)]
        [InlineData(false, 3, 0f, 0f)]
        [InlineData(false, 8, -0.5f, 0f)]
        public void PushGivesAnImpulseAlongTheMoveOnlyToPushableBodies(bool kinematic, int layer, float down, float expected)
        {
            Game.StartUpOnly();
            var pusher = new GameObject("Player").AddComponent<BasicRigidBodyPush>();
            pusher.canPush = true;
            pusher.pushLayers = new LayerMask { value = 1 << 8 };
            var box = new GameObject("Box", typeof(Rigidbody), typeof(Collider)) { layer = layer };
            var body = box.GetComponent<Rigidbody>();
            body.mass = 2;
            body.isKinematic = kinematic;
            var hit = new ControllerColliderHit { collider = box.GetComponent<Collider>(), moveDirection = new Vector3(1, down, 0) };
            // OnControllerColliderHit is private, so reflection calls it with a hand-built hit
            // instead of a real CharacterController collision.
            typeof(BasicRigidBodyPush).GetMethod("OnControllerColliderHit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(pusher, new object[] { hit });
            // Compared to three decimal places.
            Assert.Equal(expected, body.velocity.x, 3);
            Assert.Equal(0, body.velocity.y);
        }

        /// <summary>
        /// A prefab from Host counts as a prefab and its instance does not, and FindPrefabInstance
        /// returns that instance. GetOrAddComponent returns the existing Rigidbody on the second
        /// call, so the copy ends with exactly one.
        /// </summary>
        [Fact]
        public void GameObjectHelpersTellPrefabsFindTheirInstancesAndAddComponentsOnce()
        {
            Game.StartUpOnly();
            GameObject prefab = Host.CreatePrefab("Crate");
            GameObject copy = Object.Instantiate(prefab);
            Assert.True(prefab.IsPrefab());
            Assert.False(copy.IsPrefab());
            Assert.Same(copy, prefab.FindPrefabInstance());
            Assert.Same(copy.GetOrAddComponent<Rigidbody>(), copy.GetOrAddComponent<Rigidbody>());
            Assert.Single(copy.GetComponents<Rigidbody>());
        }

        /// <summary>
        /// Clone must give a separate object with the same name and the same confirmation event
        /// path.
        /// </summary>
        [Fact]
        public void CloneKeepsNameAndFieldsInASeparateInstance()
        {
            Game.Reset();
            var data = Host.CreateAsset<GenericFMODData>(d =>
            {
                d.name = "Generic";
                d.ConfirmationSound = new EventReference { Path = "event:/UI/Confirm" };
            });
            GenericFMODData clone = data.Clone();
            Assert.NotSame(data, clone);
            Assert.Equal("Generic", clone.name);
            Assert.Equal("event:/UI/Confirm", clone.ConfirmationSound.Path);
            // Clone is an extension method, so it can be called on a null reference; the test
            // expects a non-null result there.
            Assert.NotNull(((GenericFMODData)null).Clone());
        }

        /// <summary>
        /// AreaNode exposes its scene object as the AreaObject property, while AreaSceneNode has no
        /// such property and holds it in the area field. IsGameObjectOrBehaviour is true for
        /// GameObject and false for Transform, which is a Component but not a Behaviour.
        /// </summary>
        [Fact]
        public void TypeExtensionsFindTheAreaPropertyElseFieldOfANode()
        {
            Assert.Equal("AreaObject", typeof(AreaNode).GetGameObjectProperty().Name);
            Assert.Null(typeof(AreaSceneNode).GetGameObjectProperty());
            Assert.Equal("area", typeof(AreaSceneNode).GetGameObjectField().Name);
            Assert.True(typeof(GameObject).IsGameObjectOrBehaviour());
            Assert.False(typeof(Transform).IsGameObjectOrBehaviour());
        }

        /// <summary>
        /// With no graph assigned, the behaviour is expected to load the resource registered as
        /// NodeGraph and link it to the scene. No frame is stepped, so this must already hold right
        /// after AddComponent.
        /// </summary>
        [Fact]
        public void SceneGraphWithoutAGraphLoadsTheNodeGraphResourceAndLinksIt()
        {
            Game.StartUpOnly();
            var graph = Host.CreateAsset<NodeGraph>(asset => asset.name = "NodeGraph");
            Host.RegisterResource("NodeGraph", graph);

            var behaviour = new GameObject("Player").AddComponent<SceneGraphBehaviour>();

            Assert.Same(graph, behaviour.graph);
            Assert.True(graph.IsLinkedToScene());
        }
    }
}
