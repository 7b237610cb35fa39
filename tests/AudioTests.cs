/*
 * Tests the audio layer of the example game: slider and bus volumes, the audio manager's start-up,
 * reset, volume mapping and sample playback, the fallback AudioSource references, idle sounds, and
 * the FMOD, AudioSource and decibel helpers. Each test begins with Game.Start, Game.StartUpOnly or
 * Game.Reset so that engine, FMOD and console state start fresh. It then builds or loads its
 * objects through Host and MainScene. What the player would hear is read from the console text
 * through Game.Heard, which also clears it, so a test often calls Heard once only to drop earlier
 * output before the step it checks.
 */
using System.Collections.Generic;
using System.Linq;
using AudioGame.Audio;
using AudioGame.Audio.Fallback;
using AudioGame.Audio.FMOD;
using AudioGame.Audio.FMOD.Validator;
using AudioGame.Audio.ScriptableObjects.Validator;
using AudioGame.Environment;
using AudioGame.Example;
using AudioGame.Managers;
using AudioGame.MiddlewareExtensions;
using AudioGame.UI;
using AudioGame.UnityExtensions.AudioSourceExts;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace AudioGame.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// Validator whose answer is just its open flag, so a test can allow or refuse sample
        /// playback without depending on any mixer or emitter state.
        /// </summary>
        public class Gate : MixerGroupValidator
        {
            public bool open;

            public override bool IsValidForPlay(Component componentToCheck) => open;
        }

        /// <summary>
        /// Builds an event reference from its path alone; that same path is what the tests look for
        /// in the printed "[FMOD] play" lines.
        /// </summary>
        private static EventReference Event(string path) => new EventReference { Path = path };

        /// <summary>
        /// Reads a bus's current volume by path and discards the second out value; the result is a
        /// fraction, so a percentage of 30 reads back here as 0.3.
        /// </summary>
        private static float Volume(string bus)
        {
            RuntimeManager.GetBus(bus).getVolume(out float volume, out _);
            return volume;
        }

        // A manager of its own, mapping the settings name "Music" to the FMOD group "Score".
        private static FMODAudioManager ScoreManager(bool? gateOpen = null)
        {
            // StartUpOnly resets everything first, so the buses and event declared below exist
            // only for the test that asked for this manager.
            Game.StartUpOnly();
            // A null gateOpen leaves the mapping without any validator; true or false gives it a
            // Gate that is fixed open or fixed closed.
            Gate validator = gateOpen.HasValue ? Host.CreateAsset<Gate>(gate => gate.open = gateOpen.Value) : null;
            // Both master buses are declared because the theories below expect the settings name
            // Music to reach Score_Master and Voice to reach Voice_Master.
            RuntimeManager.DeclareBus("bus:/Score_Master");
            RuntimeManager.DeclareBus("bus:/Voice_Master");
            // The Score sample's bus sits under Score_Master, which lets the stop-by-group test
            // tell it apart from the Voice sample declared later.
            RuntimeManager.DeclareEvent("event:/UI/Score Sample", 1, "bus:/Score_Master/Examples");
            // The list is written into the asset's mixerGroupMapping field, replacing its
            // contents, so this manager knows exactly one mapping, Music to Score.
            return Host.CreateAsset<FMODAudioManager>(asset => asset.Set("mixerGroupMapping", new List<MixerGroupMapping>
            {
                new MixerGroupMapping { settingsName = "Music", groupName = "Score", eventReference = Event("event:/UI/Score Sample"), validator = validator },
            }));
        }

        [Fact]
        public void VolumeSliderSetsTheBusAndPlaysTheSampleUnlessTheMusicIsPlaying()
        {
            Game.Start();
            Slider slider = null;
            StudioEventEmitter radio = null;
            Host.Build(() =>
            {
                radio = new GameObject("Radio").AddComponent<StudioEventEmitter>();
                radio.EventReference = Event("event:/Rubro/Steps");
                // The control's parent is named Music, and the assertions below expect the Music
                // master bus and the Music sample.
                var control = new GameObject("Volume Slider");
                control.transform.SetParent(new GameObject("Music").transform, false);
                slider = control.AddComponent<Slider>();
                // With maxValue at 100 the slider acts as a percentage: 30 becomes 0.3 on the bus
                // and 60 becomes 0.6.
                slider.maxValue = 100;
                // The radio emitter and a MusicGroupValidator are given as the two validators that
                // decide whether a volume change also plays the sample.
                control.AddComponent<AudioVolumeControl>().Set("componentPlaySampleValidator", radio)
                    .Set("customPlaySampleValidator", ScriptableObject.CreateInstance<MusicGroupValidator>());
            });
            // The radio is started and the output so far is dropped, so the next check sees only
            // what the slider change produced.
            radio.Play();
            Game.Heard();

            slider.value = 30;
            Assert.Equal(0.3f, Volume("bus:/Music_Master"), 3);
            // While the radio plays, the bus volume still changes but no sample is heard.
            Assert.DoesNotContain("[FMOD] play event:/UI/Music Sample", Game.Heard());

            // Once the radio stops, the next slider change both sets the bus and plays the Music
            // sample.
            radio.Stop();
            slider.value = 60;
            Assert.Equal(0.6f, Volume("bus:/Music_Master"), 3);
            Assert.Contains("[FMOD] play event:/UI/Music Sample", Game.Heard());
        }

        [Fact]
        public void AudioManagerStartUpAppliesSavedVolumesStartParameterAndResets()
        {
            Game.Reset();
            MainScene.StartUp();
            // The saved preference is written after StartUp but before Load, so it is already
            // stored when the scene and its manager are loaded.
            PlayerPrefs.SetFloat("MusicVolume", 40);
            MainScene.Load();
            Host.Step();
            FMODAudioManager manager = MainScene.AudioManager;

            Assert.Equal(0.4f, Volume("bus:/Music_Master"), 3);
            // A stored 40 is a percentage: the bus gets 0.4, and GetPercentageVolume reports 40.0
            // back as a decimal.
            Assert.Equal(40.0m, manager.GetPercentageVolume("Music"));

            manager.TriggerGlobalParameters();
            RuntimeManager.StudioSystem.getParameterByName("start_game", out float start, out _);
            // TriggerGlobalParameters is expected to set the global start_game parameter to 1.
            Assert.Equal(1f, start);

            // pauseInstance is the manager's snapshot instance, read through the Get helper; its
            // Pause parameter is raised here so the reset has something to undo.
            var snapshot = (EventInstance)manager.Get("pauseInstance");
            Assert.True(snapshot.isValid());
            snapshot.setParameterByName("Pause", 1);
            EventInstance steps = RuntimeManager.CreateInstance(Event("event:/Rubro/Steps"));
            steps.start();

            // ResetAll is expected to stop an event started outside the manager and to set the
            // snapshot's Pause back to 0.
            manager.ResetAll();
            steps.getPlaybackState(out PLAYBACK_STATE state);
            Assert.Equal(PLAYBACK_STATE.STOPPED, state);
            snapshot.getParameterByName("Pause", out float pause);
            Assert.Equal(0f, pause);
        }

        [Fact]
        public void FallbackAudioSourceRefPlaysPausesAndReturnsTheTimelineDestination()
        {
            Game.StartUpOnly();
            new GameObject("Main Camera", typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
            // The Corridor prefab's Area is the transition's destination, and PlayTimeline(0) must
            // return this same object.
            Area corridor = Host.CreatePrefab("Corridor").AddComponent<Area>();
            AudioSourceRef audioRef = null;
            AudioSource description = null;
            Host.Build(() =>
            {
                var hall = new GameObject("Hall Audio");
                description = hall.AddComponent<AudioSource>();
                // The clip's name is the text that appears in the printed "[Audio] play" line
                // checked below.
                description.clip = AudioClip.Create("Hall description", 4);
                var front = new GameObject("Front");
                front.transform.SetParent(hall.transform, false);
                var director = front.AddComponent<PlayableDirector>();
                // With playOnAwake off, the "[Timeline] play Front" line checked below can only
                // come from the PlayTimeline call.
                director.playOnAwake = false;
                var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
                timeline.duration = 2;
                director.playableAsset = timeline;
                // One DESCRIPTION entry holds the AudioSource and one TRANSITION entry holds the
                // director and destination; Play picks its entry by type.
                audioRef = hall.AddComponent<AudioSourceRef>().Set("interactionElements", new List<InteractableAudioSource>
                {
                    new InteractableAudioSource { InteractionType = InteractableElementType.DESCRIPTION, Audio = description },
                    new InteractableAudioSource { InteractionType = InteractableElementType.TRANSITION, Director = director, DestinationArea = corridor },
                });
            });

            audioRef.Play(InteractableElementType.DESCRIPTION);
            Assert.Contains("[Audio] play Hall description", Game.Heard());
            Assert.Same(corridor, audioRef.PlayTimeline(0));
            Assert.Contains("[Timeline] play Front", Game.Heard());

            // Pausing is expected to set the ref's IsPaused flag and stop the description source;
            // resuming undoes both.
            audioRef.TooglePause(true);
            Assert.True(audioRef.IsPaused);
            Assert.False(description.isPlaying);
            audioRef.TooglePause(false);
            Assert.False(audioRef.IsPaused);
            Assert.True(description.isPlaying);
        }

        [Fact]
        public void APauseDuringAFallbackAnnouncementLeavesThePlayerAbleToChooseAgain()
        {
            Game.Reset();
            MainScene.StartUp();
            MainScene.Load();
            var voice = new GameObject("Hall Voice").AddComponent<AudioSource>();
            voice.clip = AudioClip.Create("Hall description", 2);
            var generic = Host.CreateAsset<GenericAudioData>(data => data.TalkToNPC = new AudioInfo { clip = AudioClip.Create("Talk", 2) });
            // The Hall's audio ref is replaced by one whose description and NPC entries share a
            // single voice source and whose generic data supplies a Talk clip.
            MainScene.Hall.AudioRef = voice.gameObject.AddComponent<AudioSourceRef>().Set("genericAudioData", generic)
                .Set("interactionElements", new List<InteractableAudioSource>
                {
                    new InteractableAudioSource { InteractionType = InteractableElementType.DESCRIPTION, Audio = voice },
                    new InteractableAudioSource { InteractionType = InteractableElementType.NPC, Audio = voice },
                });
            Host.RunSeconds(3);
            // Three seconds of play are expected to reach the Talk clip, the fallback announcement
            // this test then interrupts.
            Assert.Contains("[Audio] play Talk", Game.Heard());

            // Pause, back, then right: after leaving the pause menu a move must still announce a
            // choice, so the Talk clip is heard again.
            MainScene.Send("pause");
            MainScene.Send("back");
            MainScene.Send("right");

            Assert.Contains("[Audio] play Talk", Game.Heard());
        }

        [Theory]
        [InlineData("event:/Ambience/Rubro Hint", "Created programmer sound for asset 'rubro_hint' at 'event:/Ambience/Rubro Hint'")]
        [InlineData("event:/Ambience/Wind", "Programmer sound creation failed for asset 'wind' at 'event:/Ambience/Wind' with keyResult: ERR_EVENT_NOTFOUND")]
        public void IdleSoundStartsAndCreatesTheProgrammerSoundOfItsKey(string path, string log)
        {
            Game.StartUpOnly();
            // The Rubro Hint case relies on what StartUpOnly loads; the Wind event is declared
            // here with the key wind, and its case expects the key lookup to fail with
            // ERR_EVENT_NOTFOUND.
            RuntimeManager.DeclareEvent("event:/Ambience/Wind", 0, null, "wind");
            new GameObject("Idle").AddComponent<FMODIdleBehavior>().eventRef = Event(path);
            // After one step both the play line and the programmer-sound log line are read from
            // the same output.
            Host.Step();

            string heard = Game.Heard();
            Assert.Contains("[FMOD] play " + path, heard);
            Assert.Contains(log, heard);
        }

        [Fact]
        public void TurningTheIdleObjectOffStopsItsSound()
        {
            Game.StartUpOnly();
            var idle = new GameObject("Idle").AddComponent<FMODIdleBehavior>();
            idle.eventRef = Event("event:/Ambience/Rubro Hint");
            Host.Step();
            // currentAudio is the behaviour's event instance, read through Get so that its handle
            // can be checked again after deactivation.
            var sound = (EventInstance)idle.Get("currentAudio");
            Assert.True(sound.isValid());

            // Deactivating the GameObject is expected to release the instance, which leaves the
            // handle invalid.
            idle.gameObject.SetActive(false);

            Assert.False(sound.isValid());
        }

        [Fact]
        public void FMODExtensionsListParametersAndTheLabelOfEachParametersValue()
        {
            Game.Reset();
            // The Test event gets two parameters, A and B, each with labels for the values 0 and
            // 1.
            RuntimeManager.DeclareEvent("event:/Test", 1, null, null, ("A", new[] { "a0", "a1" }), ("B", new[] { "b0", "b1" }));
            EventInstance instance = RuntimeManager.CreateInstance(Event("event:/Test"));
            EventInstance none = default;
            // Only A is raised to 1, so the labels read back are a1 for A and b0 for B, which
            // keeps its default.
            instance.setParameterByName("A", 1);

            Assert.Equal(new[] { "A", "B" }, instance.GetDescriptions().Select(d => d.parameterDescription.name));
            Assert.Equal(new[] { "a1", "b0" }, instance.GetParameterLabels());
            // A default instance that was never created yields an empty list of descriptions.
            Assert.Empty(none.GetDescriptions());
        }

        [Fact]
        public void AudioSourcePauseWithStateIsReadBackByIsPaused()
        {
            Game.StartUpOnly();
            var source = new GameObject("Source").AddComponent<AudioSource>();
            source.clip = AudioClip.Create("Clip", 5);
            source.Play();
            Assert.False(source.IsPaused());

            // The extension methods are expected to record the paused state, so IsPaused is true
            // only between PauseWithState and UnPauseWithState, while isPlaying follows the
            // opposite way.
            source.PauseWithState();
            Assert.True(source.IsPaused());
            Assert.False(source.isPlaying);
            source.UnPauseWithState();
            Assert.False(source.IsPaused());
            Assert.True(source.isPlaying);
        }

        [Theory]
        [InlineData("Music", "", "bus:/Score_Master")]
        [InlineData("MusicVolume", "", "bus:/Score_Master")]
        [InlineData("Voice", "", "bus:/Voice_Master")]
        [InlineData("Other", "Music", "bus:/Score_Master")]
        public void ChangeVolumeOfMapsSettingsNamesToTheGroupMasterBus(string group, string groupMapValue, string bus)
        {
            FMODAudioManager manager = ScoreManager();

            // Each case sets 25 and expects the bus to read 0.25. Music and MusicVolume both reach
            // Score through the mapping; Voice has no mapping and is expected on Voice_Master;
            // Other reaches Score through its groupMapValue of Music.
            Assert.True(manager.ChangeVolumeOf(group, groupMapValue, 25));
            Assert.Equal(0.25f, Volume(bus), 3);
        }

        [Theory]
        [InlineData("Music", null)]
        [InlineData("Nowhere", 50f)]
        public void ChangeVolumeOfWithoutStoredValueOrBusReturnsFalse(string group, float? value)
        {
            FMODAudioManager manager = ScoreManager();

            // With no value and nothing stored for Music, or with a value for a group that has no
            // bus, the change is refused and Score_Master keeps its full volume of 1.
            Assert.False(manager.ChangeVolumeOf(group, value: value));
            Assert.Equal(1f, Volume("bus:/Score_Master"));
        }

        [Theory]
        [InlineData("Music", "Score", false)]
        [InlineData("Music", "Voice", true)]
        public void AddGroupMapRefusesOnlyAnEqualMapping(string settingsName, string groupName, bool added)
        {
            FMODAudioManager manager = ScoreManager();

            // Only a mapping equal to the existing Music to Score entry is refused; the same
            // settings name with another group is added, giving two entries.
            Assert.Equal(added, manager.AddGroupMap(new MixerGroupMapping { settingsName = settingsName, groupName = groupName }));
            Assert.Equal(added ? 2 : 1, ((List<MixerGroupMapping>)manager.Get("mixerGroupMapping")).Count);
        }

        [Fact]
        public void StopAllSamplesOfOneGroupLeavesTheOthers()
        {
            FMODAudioManager manager = ScoreManager();
            // This sample's bus sits under Voice_Master while the Score sample's sits under
            // Score_Master, so the samples of each group can be stopped separately.
            RuntimeManager.DeclareEvent("event:/UI/Voice Sample", 1, "bus:/Voice_Master/Examples");
            manager.ChangeVolumeOf("Music", value: 50);
            manager.ChangeVolumeOf("Voice", value: 50);
            EventInstance score = RuntimeManager.CreateInstance(Event("event:/UI/Score Sample"));
            EventInstance voice = RuntimeManager.CreateInstance(Event("event:/UI/Voice Sample"));
            score.start();
            voice.start();

            // Stopping Voice leaves the Score sample playing; the later call with no group name
            // then stops it too.
            manager.StopAllSamples("Voice");
            score.getPlaybackState(out PLAYBACK_STATE scoreState);
            voice.getPlaybackState(out PLAYBACK_STATE voiceState);
            Assert.Equal((PLAYBACK_STATE.PLAYING, PLAYBACK_STATE.STOPPED), (scoreState, voiceState));

            manager.StopAllSamples();
            score.getPlaybackState(out scoreState);
            Assert.Equal(PLAYBACK_STATE.STOPPED, scoreState);
        }

        [Fact]
        public void DecibelsConverterRoundsDecimalsToTwoPlacesAndPercentagesToOne()
        {
            var converter = new DecibelsConverter();

            // 55.555 percent is 0.55555 as a fraction, which rounds to 0.56; in the other
            // direction 0.5549 is 55.49 percent, which rounds to 55.5.
            Assert.Equal(0.56m, converter.PercentageToDecimal(55.555f));
            Assert.Equal(55.5m, converter.DecimalToPercentage(0.5549f));
        }

        [Theory]
        [InlineData(100f, 0f)]
        [InlineData(0f, -80f)]
        [InlineData(52f, null)]
        public void DecibelsSequenceLowersFourDecibelsPerFivePercent(float percentage, float? decibels)
        {
            var converter = new DecibelsConverter();
#pragma warning disable CS0618
            // GenerateSequence is marked obsolete, so the warning is switched off only around this
            // call; the cases below read levels from the sequence it produces.
            converter.GenerateSequence();
#pragma warning restore CS0618

            // Each 5 percent step lowers the level by 4 dB: 100 gives 0 dB, and 0 is 20 steps
            // down, so 20 × -4 = -80 dB; 52 lies between steps and gives null.
            Assert.Equal(decibels, converter.PercentageToDecibels(percentage));
        }

        [Theory]
        [InlineData(false, null, false)]
        [InlineData(false, true, true)]
        [InlineData(true, false, false)]
        public void PlaySampleExplicitValidatorOverridesTheMappingOne(bool mappingOpen, bool? explicitOpen, bool played)
        {
            // mappingOpen sets the mapping's own gate and explicitOpen an explicit Gate; the cases
            // expect the explicit Gate to decide whenever it is given, and the mapping's gate
            // otherwise.
            FMODAudioManager manager = ScoreManager(mappingOpen);
            Gate validator = explicitOpen.HasValue ? Host.CreateAsset<Gate>(gate => gate.open = explicitOpen.Value) : null;
            Game.Heard();

            Assert.Equal(played, manager.PlaySample("Music", null, validator));
            Assert.Equal(played, Game.Heard().Contains("[FMOD] play event:/UI/Score Sample"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("Voice")]
        public void PlaySampleOfAnEmptyOrUnmappedGroupIsFalseAndSilent(string group)
        {
            FMODAudioManager manager = ScoreManager();
            Game.Heard();

            // An empty group name, and Voice, which this manager has no mapping for, both return
            // false without any FMOD play line.
            Assert.False(manager.PlaySample(group));
            Assert.DoesNotContain("[FMOD] play", Game.Heard());
        }
    }
}
