using AudioGame.Audio.ScriptableObjects.Validator;
using AudioGame.Audio;
using AudioGame.Data;
using AudioGame.Extensions.Localization;
using AudioGame.MiddlewareExtensions;
using FMOD.Studio;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.SceneManagement;

namespace AudioGame.Managers
{
    /// <summary>
    /// FMOD specific audio manager
    /// </summary>
    [CreateAssetMenu( fileName = "FMODAudioManager", 
                      menuName = "AudioGame/ScriptableObjects/Managers/FMODAudioManager")]
    public class FMODAudioManager : ScriptableObject, IAudioManager
    {
        /// <summary>
        /// [Debug]
        /// </summary>
        protected const string TAG = nameof(FMODAudioManager);

        /// <summary>
        /// Default FMOD group name suffix
        /// </summary>
        protected const string GROUP_SUFFIX = "Master";

        /// <summary>
        /// The FMOD bus group name path format
        /// </summary>
        /// <remarks> 'bus:/{0}_{1}' </remarks>
        protected const string BUS_GROUP_NAME_FORMAT = "bus:/{0}_{1}";

        /// <summary>
        /// The FMOD VCA group name
        /// </summary>
        /// <remarks> 'vca:/{0}_{1}' </remarks>
        protected const string VCA_NAME_FORMAT = "vca:/{0}_{1}";

        /// <summary>
        /// The suffix of the stored volume settings
        /// </summary>
        protected const string STORED_SETTINGS_SUFFIX = "Volume";

        /// <summary>
        /// As defined on FMOD 
        /// </summary>
        protected const string SUBGROUP_SAMPLES = "Examples";

        /// <summary>
        /// The audio manager and the GameManager asset that drives pause; if gameManager is
        /// unassigned, pause events are never received.
        /// </summary>
        [Header("Managers references")]
        [SerializeField, Tooltip("The GameManager singleton instance")]
        protected GameManager gameManager;
        /// <summary>
        /// The GameManager singleton instance
        /// </summary>
        GameManager IAudioManager.GameManager => gameManager;

        [Header("Pause settings")]
        [SerializeField, Tooltip("Pause event audio snapshot effect to play when the game is paused")]
        protected FMODUnity.EventReference pauseEvent;

        [SerializeField, Tooltip("Buses/Groups to pause audio events when the player pause game")]
        protected List<string> pauseGroups;

        [Header("Start settings")]
        [SerializeField, Tooltip("The name of start global parameter")]
        [FMODUnity.ParamRef]
        protected string startParameter;

        [SerializeField, Tooltip("The value of \"startParameter\" global parameter")]
        protected float startValue;

        [Header("Volume settings")]
        [SerializeField, Tooltip("Try change all volumes from PlayerPrefs when the .asset is loaded")]
        protected bool changeAllVolumesOnLoad = true;

        [SerializeField, Tooltip("Mapping of PlayerPrefs key, FMOD BUS/VCA group name and audio event or asset preset to play")]
        protected List<MixerGroupMapping> mixerGroupMapping = new List<MixerGroupMapping>();

        // Utilities
        protected AudioGame.Audio.DecibelsConverter decibelsConverter = new AudioGame.Audio.DecibelsConverter();

        // Group instances
        protected Dictionary<string, EventInstance> groupsEventInstances = new Dictionary<string, EventInstance>();
        protected Dictionary<string, Bus> groupsBusReferences = new Dictionary<string, Bus>();

        // Effect instances
        protected EventInstance pauseInstance;
        protected PARAMETER_DESCRIPTION pauseParameterDescription;
        protected PARAMETER_DESCRIPTION startParameterDescription;

        // Localization
        protected Locale currentLocale;
        protected Dictionary<string, string> localizedBanks = new Dictionary<string, string>()
        {
            ["en"] = "Localized_EN_US",
            ["pt"] = "Localized_PT_BR",
            ["pt-br"] = "Localized_PT_BR",
        };

        /// <summary>
        /// Runs when the asset loads. Instances are created before volumes are applied, and volumes
        /// are applied only when changeAllVolumesOnLoad is set.
        /// </summary>
        private void Awake()
        {
            InitAudioEvents();
            SubscribeListeners();

            if(changeAllVolumesOnLoad)
                ChangeVolumes();
        }

        /// <summary>
        /// Releases FMOD instances and detaches handlers, so a reloaded asset does not leave stale
        /// subscriptions behind.
        /// </summary>
        private void OnDestroy()
        {
            UnSubscribeListenersAndClear();
        }

        /// <summary>
        /// Initialize other systems
        /// </summary>
        public void Init()
        {

        }

        /// <summary>
        /// Auto subscribe the audio events and it's key events to parameter
        /// </summary>
        public virtual void InitAudioEvents()
        {
            // Localization is only initialized in play mode. In the editor the locale bank is
            // never loaded from here.
            if(Application.isPlaying)
            {
                LocalizationManager.Instance.InitializeLocalization(InitLocale);
            }

            // Pause event group
            if(!pauseEvent.IsNull)
            {
                // The existing instance is reused if it is still valid, so calling InitAudioEvents
                // again does not create a second pause snapshot.
                if(!pauseInstance.isValid())
                {
                    pauseInstance = FMODUnity.RuntimeManager.CreateInstance(pauseEvent);
                }

                // Only the first description is used. If the pause event has no parameter, the
                // guid stays null and PauseOrPlay skips setting the label.
                FMODDescription fmodDescription = pauseInstance.GetDescriptions().FirstOrDefault();
                pauseParameterDescription = fmodDescription.parameterDescription;
            }

            // Start global parameter
            if(string.IsNullOrEmpty(startParameterDescription.name))
            {
                // The lookup runs only while the description name is empty, so it happens once per
                // asset lifetime.
                FMODUnity.RuntimeManager.StudioSystem.getParameterDescriptionByName(startParameter, out startParameterDescription);
            }
        }

        /// <summary>
        /// Set the default locale on initialization and handle the <see cref="LocalizationSettings.SelectedLocaleChanged"/> event
        /// </summary>
        protected virtual void InitLocale()
        {
            // The selected locale may still be null at this point; if so, no bank loads until
            // SelectedLocaleChanged fires.
            currentLocale = LocalizationSettings.SelectedLocale;

            // Initial load locale bank 
            if(currentLocale != null)
            {
                LoadLocaleBank(currentLocale);
            }
        }

        /// <summary>
        /// Toogle audio events at pauseGroups. It's handled by <see cref="GameManager.TooglePause(Audio.PauseGroupsAction)"/> callback event
        /// </summary>
        /// <param name="gameState">The current game state</param>
        /// <param name="actionType">The pause action type</param>
        public void PauseOrPlay(GameManager.GameState gameState, PauseGroupsAction actionType)
        {
            // 1. Apply lowPass on Background/Music
            if(pauseInstance.isValid())
            {
                // The playback state is read before any change, so the start check below sees the
                // state as it was before this call.
                pauseInstance.getPlaybackState(out PLAYBACK_STATE playbackState);
                // The pause snapshot is driven by a labelled parameter whose labels must be
                // exactly "In" and "Out".
                string parameterValue = gameManager.IsPaused ? "In" : "Out";

                if(!pauseParameterDescription.guid.IsNull)
                {
                    pauseInstance.setParameterByIDWithLabel(pauseParameterDescription.id, parameterValue, false);
                }

                // The snapshot is started only on pause and only once. On resume it keeps running
                // with the label "Out".
                if(gameManager.IsPaused && playbackState == PLAYBACK_STATE.STOPPED)
                {
                    pauseInstance.start();
                }
            }

            // 2. Pause or stop sample groups
            PauseOrStopGroups(actionType);
        }

        /// <summary>
        /// Pause or stop groups below selected bus
        /// </summary>
        /// <param name="actionType">The pause action type (default: pause)</param>
        public virtual void PauseOrStopGroups(PauseGroupsAction actionType = PauseGroupsAction.PAUSE)
        {
            // With an empty list nothing is paused or stopped, and only the snapshot reacts.
            if(pauseGroups.Count == 0)
            {
                return;
            } 

            // These Busses all good to also set to pause, if the audio should stop
            pauseGroups.ForEach(groupName =>
            {
                var busPrefix = "bus:/";

                // Blank entries are skipped. Names without the "bus:/" prefix have it added, so
                // "Music" becomes "bus:/Music".
                if(string.IsNullOrWhiteSpace(groupName))
                {
                    return;
                }
                else if(!groupName.StartsWith(busPrefix))
                {
                    groupName = busPrefix + groupName;
                }

                Bus bus = FMODUnity.RuntimeManager.GetBus(groupName);

                // An unknown bus is skipped silently; it is not logged.
                if(!bus.isValid())
                {
                    return;
                }

                FMOD.RESULT result = FMOD.RESULT.OK;

                // STOP fades events out and leaves the paused flag as it is. Any other action sets
                // paused to match gameManager.IsPaused, so RESUME unpauses.
                if(actionType == PauseGroupsAction.STOP)
                {
                    result = bus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
                }
                else
                {
                    result = bus.setPaused(gameManager.IsPaused);
                }

                if(result != FMOD.RESULT.OK && Debug.isDebugBuild)
                {
                    FMODUnity.RuntimeUtils.DebugLogError($"[FMOD][{TAG}] Error on \"{actionType}\" pause buses/groups. " +
                                                         $"Please check if the name paths are correct on pauseGroups list");
                }
            });
        }

        /// <summary>
        /// Change volume of all groups/buses with initialVolumeSettings
        /// </summary>
        public void ChangeVolumes()
        {
            if(mixerGroupMapping.Count == 0)
            {
                return;
            }

            foreach(var mapping in mixerGroupMapping)
            {
                // The PlayerPrefs key is settingsName plus "Volume", so settingsName "Music" reads
                // the key "MusicVolume".
                string keyName = mapping.settingsName + STORED_SETTINGS_SUFFIX;
                ChangeVolumeOf(keyName, mapping.groupName);
            }
        }

        /// <summary>
        /// Change volume of group/bus by 'value' or the PlayerPrefs[group]
        /// </summary>
        /// <param name="group">The name of the target group. If the groupMapValue param is empty, it will be useds as the value from PlayerPrefs</param>
        /// <param name="groupMapValue">The name of audioGame binding. E.g: 'PlayerPrefs' key and FMOD 'group' name</param>
        /// <param name="value">The new value with range (0 ~ 100). If null, the value will be tried from PlayerPrefs with group key </param>
        /// <returns>If the volume changed</returns>
        public bool ChangeVolumeOf(string group, string groupMapValue = "", float? value = null)
        {
            // groupMapValue, when given, selects the bus, while group is still used as the
            // PlayerPrefs key.
            string groupMappingName = string.IsNullOrEmpty(groupMapValue) ? group : groupMapValue;

            if(!value.HasValue)
            {
                // When no value is passed and nothing is stored, the bus keeps its authored volume
                // and false is returned.
                if(!PlayerPrefs.HasKey(group))
                {
                    return false;
                }

                value = PlayerPrefs.GetFloat(group);
            }

            // Resolves to "bus:/{group}_Master", for example "bus:/Music_Master".
            var (bus, busGroupName) = GetBusData(groupMappingName);

            if(!bus.isValid())
            {
                return false;
            }

            // Gets a float in the range [0, 1] and change to decimal
            float decimalValue = (float)decibelsConverter.PercentageToDecimal(value.Value);

            // Set the new volume of target bus
            if(bus.setVolume(decimalValue) != FMOD.RESULT.OK)
            {
                if(Debug.isDebugBuild)
                {
                    Debug.LogError($"[{TAG}] Error to change volume of settings: '{group}' and FMOD BUS: '{busGroupName}'");
                }

                return false;
            }

            // Log
            bus.getVolume(out float middlewareValue, out float finalVolume);
            // This logs on every volume change, including in release builds.
            Debug.Log($"[{TAG}] Changed volume of BUS: '{busGroupName}', middlewareValue: '{middlewareValue}', gameValue: '{value.Value}', finalVolume: '{finalVolume}'");

            // The bus is remembered for StopAllSamples. Only buses whose volume was set at least
            // once are recorded.
            var mapName = GetGroupMappingName(groupMappingName);

            if(!groupsBusReferences.ContainsKey(mapName))
            {
                groupsBusReferences.Add(mapName, bus);
            }

            return true;
        }

        /// <summary>
        /// Get the ('bus' busContainerPath) object reference
        /// </summary>
        /// <param name="groupName">The group mapping name from PlayerPrefs volume (settings)</param>
        /// <returns><i>Item1 = bus reference object</i> and <i>Item2 = bus container path</i></returns>
        public virtual (Bus, string) GetBusData(string groupName)
        {
            // Settings names are mapped to FMOD group names; unmapped names pass through
            // unchanged.
            groupName = GetGroupMappingName(groupName);
            string busGroupName = string.Format(BUS_GROUP_NAME_FORMAT, groupName, GROUP_SUFFIX);

            return (FMODUnity.RuntimeManager.GetBus(busGroupName), busGroupName);
        }

        /// <summary>
        /// Get the ('vca' vcaContainerPath) object reference
        /// </summary>
        /// <param name="groupName">The group mapping name from PlayerPrefs volume (settings)</param>
        /// <returns><i>Item1 = vca reference object</i> and <i>Item2 = VCA_NAME_FORMAT container path</i></returns>
        public virtual (VCA, string) GetVcaData(string groupName)
        {
            groupName = GetGroupMappingName(groupName);
            var vcaGroupName = string.Format(VCA_NAME_FORMAT, groupName, GROUP_SUFFIX);

            return (FMODUnity.RuntimeManager.GetVCA(vcaGroupName), vcaGroupName);
        }

        /// <summary>
        /// Get the volume level from middleware
        /// </summary>
        /// <param name="groupName">The group mapping name from PlayerPrefs volume (settings)</param>
        /// <param name="groupReferenceType">The FMOD reference type</param>
        /// <returns> <i>Item1 = final volume considered (RangeNormalized / RangeValue)</i>, <i>Item2 = middlewareInitialValue (Default)</i> </returns>
        public (float, float) GetInitialVolume(string groupName, GroupReferenceType groupReferenceType)
        {
            float middlewareInitialVolume;
            float finalVolumeConsidered;

            Bus bus;
            VCA vca;

            string groupNameFormat;
            FMOD.RESULT result;

            if(groupReferenceType == GroupReferenceType.VCA)
            {
                (vca, groupNameFormat) = GetVcaData(groupName);

                // FMOD returns the set volume first and the final volume second, so
                // finalVolumeConsidered holds the set volume here.
                result = vca.getVolume(out finalVolumeConsidered, out middlewareInitialVolume);
            }
            else
            {
                (bus, groupNameFormat) = GetBusData(groupName);
                result = bus.getVolume(out finalVolumeConsidered, out middlewareInitialVolume);
            }

            // Debug
            if(result != FMOD.RESULT.OK)
            {
                if(Debug.isDebugBuild)
                {

                    string type = System.Enum.GetName(typeof(GroupReferenceType), groupReferenceType);
                    FMODUnity.RuntimeUtils.DebugLogError($"[FMOD] [{TAG}] Error to get volume from middleware of {type}: '{groupNameFormat}'");
                }
                
                // On failure both values fall back to the second out value, which may still be its
                // default.
                finalVolumeConsidered = middlewareInitialVolume;
            }

            return new(finalVolumeConsidered, middlewareInitialVolume);
        }

        public (float, float) GetInitialVolume(string groupName)
        {
            return GetInitialVolume(groupName, GroupReferenceType.BUS);
        }

        /// <summary>
        /// Get the value result of formula 'Mathf.Pow(10, middlewareInitialValue / 20);' and round to output for GUI like '100%'
        /// </summary>
        /// <returns>A value between: 0.0~100.0</returns>
        public decimal GetPercentageVolume(string groupName)
        {
            // Get middleware original volume
            float middlewareInitialVolumeDecimal = GetInitialVolume(groupName).Item1;

            // Output percentage value
            return decibelsConverter.DecimalToPercentage(middlewareInitialVolumeDecimal);
        }

        /// <summary>
        /// Get the value name of 'groupMappingName'
        /// </summary>
        /// <param name="groupName">The 'settingsName' key</param>
        /// <returns>The (mapping) represented middleware groupName</returns>
        public virtual string GetGroupMappingName(string groupName)
        {
            var mapping = GetGroupMapping(groupName);

            if(mapping.IsValid)
            {
                groupName = mapping.groupName;
            }

            return groupName;
        }

        /// <summary>
        /// Get group mapping defined on asset file
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns>The <see cref="AudioGame.Audio.MixerGroupMapping"/> type defined in asset</returns>
        public virtual MixerGroupMapping GetGroupMapping(string groupName)
        {
            // Strips "Volume" so that a PlayerPrefs key also matches, for example "MusicVolume"
            // becomes "Music". Replace removes every occurrence, not only the suffix.
            if(groupName.EndsWith(STORED_SETTINGS_SUFFIX))
            {
                groupName = groupName.Replace(STORED_SETTINGS_SUFFIX, string.Empty);
            }

            // With no match, Find returns the default struct, which callers test through IsValid
            // or an empty settingsName.
            return this.mixerGroupMapping.Find(settingsMap => settingsMap.settingsName == groupName);
        }

        /// <summary>
        /// Add new mixer group mapping value
        /// </summary>
        /// <param name="mapping"></param>
        /// <returns></returns>
        public virtual bool AddGroupMap(MixerGroupMapping mapping)
        {
            // A mapping counts as a duplicate only when both settingsName and groupName match. The
            // same settingsName with a different group is still added.
            var mixerGroup = mixerGroupMapping.Find(groupMap => groupMap.settingsName == mapping.settingsName &&
                                                                groupMap.groupName == mapping.groupName);
            // An empty settingsName means Find returned the default, so no equal mapping exists
            // yet.
            if(string.IsNullOrEmpty(mixerGroup.settingsName))
            {
                mixerGroupMapping.Add(mapping);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plays a sample of assetName / parameter EventReference from inspector linked object.
        /// You should call this within Update function with input interaction. e.g:
        /// <code>
        /// if (Input.GetKeyDown(KeyCode.Space))
        ///     AudioManager.PlayAsset("jump01");
        /// </code>
        /// </summary>
        /// <param name="groupName"> The name of the PlayerPrefs[key] entry </param>
        /// <param name="componentToValidate"> A component from which the component derives (null = ignore) </param>
        /// <param name="localValidator"> Local validator instance. Will override the validator from inspector. (null = ignore) </param>
        /// <returns></returns>
        public bool PlaySample(string groupName, Component componentToValidate = null, MixerGroupValidator validator = null)
        {
            if(string.IsNullOrEmpty(groupName)) 
            {
                return false;
            }

            var mapping = GetGroupMapping(groupName);
            if(mapping.IsValid)
            {
                // An explicit validator overrides the one stored on the mapping.
                if(validator == null)
                {
                    validator = mapping.validator;
                }

                // Validate
                if(validator != null && !validator.IsValidForPlay(componentToValidate))
                {
                    return false;
                }

                // New sample
                StopAllSamples();

                // FMODExtension settings: Playable immediately
                if(mapping.playOneShot)
                {
                    // One-shot previews are fire-and-forget and are not cached, so they cannot be
                    // restarted or stopped individually.
                    FMODUnity.RuntimeManager.PlayOneShot(mapping.eventReference);
                    return true;
                }

                // FMODExtension settings: Need tune
                var groupCode = $"{mapping.groupName}_{GROUP_SUFFIX}";
                EventInstance eventInstance;

                // One instance is cached per group and reused on later calls; it is released only
                // in UnSubscribeListenersAndClear.
                if(!groupsEventInstances.ContainsKey(groupCode))
                {
                    eventInstance = FMODUnity.RuntimeManager.CreateInstance(mapping.eventReference);
                    groupsEventInstances.Add(groupCode, eventInstance);
                }
                else
                {
                    groupsEventInstances.TryGetValue(groupCode, out eventInstance);
                }

                if(!eventInstance.isValid())
                {
                    return false;
                }

                eventInstance.getPlaybackState(out PLAYBACK_STATE state);

                // A sample that is still playing is cut immediately, so the same instance restarts
                // from the beginning.
                if(state == PLAYBACK_STATE.PLAYING || state == PLAYBACK_STATE.STARTING)
                {
                    eventInstance.stop(STOP_MODE.IMMEDIATE);
                }

                if(eventInstance.start() == FMOD.RESULT.OK)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stop all samples on examples bus/vca
        /// </summary>
        /// <param name="groupName">The name of the group ending with 'Master' or the PlayerPrefs group name</param>
        public virtual void StopAllSamples(string groupName = "")
        {
            // Only buses recorded by ChangeVolumeOf are visited. If no volume has been set yet,
            // nothing is stopped.
            if(groupsBusReferences.Count == 0)
            {
                return;
            }

            if(!groupName.EndsWith(GROUP_SUFFIX))
            {
                groupName = GetGroupMappingName(groupName);
            }

            foreach(var groupReference in groupsBusReferences)
            {
                // A path failure ends the entire loop rather than skipping that bus.
                if(groupReference.Value.getPath(out string busPath) != FMOD.RESULT.OK)
                {
                    return;
                }

                // With a group name, only the buses whose path contains it are stopped.
                if(!string.IsNullOrWhiteSpace(groupName) && !busPath.Contains(groupName))
                {
                    continue;
                }

                try
                {
                    // The Examples sub-bus under each volume bus, for example
                    // "bus:/Music_Master/Examples".
                    busPath += "/" + SUBGROUP_SAMPLES;

                    Bus samplesBus = FMODUnity.RuntimeManager.GetBus(busPath);
                    samplesBus.stopAllEvents(STOP_MODE.ALLOWFADEOUT);
                }
                catch(FMODUnity.BusNotFoundException)
                {
                    if(Debug.isDebugBuild)
                    {
                        FMODUnity.RuntimeUtils.DebugLogWarning($"[FMOD] [{TAG}] The group/bus \"{busPath}\" wasn't found");
                    }
                }
            }
        }

        /// <summary>
        /// Trigger global parameters ('startParameter' field)
        /// </summary>
        public void TriggerGlobalParameters()
        {
            // A start value of zero or below is never sent, so the parameter cannot be reset to 0
            // through this method.
            if(!string.IsNullOrEmpty(startParameter) && !startParameterDescription.guid.IsNull && startValue > 0)
            {
                FMOD.RESULT result = FMODUnity.RuntimeManager.StudioSystem
                    .setParameterByID(startParameterDescription.id, startValue);
                 
                if(Debug.isDebugBuild)
                {
                    if(result == FMOD.RESULT.OK)
                    {
                        Debug.LogFormat("[FMOD] [{0}] GLOBAL parameter \"{1}\" changed to value = {2}", TAG, startParameter, startValue);
                    }
                    else
                    {
                        FMODUnity.RuntimeUtils.DebugLogErrorFormat("[FMOD] [{0}] failed to set GLOBAL parameter \"{1}\" : result = {2}", TAG, startParameter, result);
                    }
                }
            }
        }

        /// <summary>
        /// Stop the pause groups and reset the pause effect
        /// </summary>
        public virtual void ResetAll()
        {
            // Stops events on the pause groups and sets the snapshot label back to "Out" without
            // stopping the snapshot instance.
            PauseOrStopGroups(PauseGroupsAction.STOP);

            // Reset some effects
            if(!pauseParameterDescription.guid.IsNull)
            {
                pauseInstance.setParameterByIDWithLabel(pauseParameterDescription.id, "Out");
            }
        }

        /// <summary>
        /// Get all parameters returning a AudioData list
        /// </summary>
        /// <returns>An array of parameters name and values</returns>
        public static AudioParam[] GetSaveData()
        {
            // Native global audio parameters save
            FMODUnity.RuntimeManager.StudioSystem.getParameterDescriptionList(out PARAMETER_DESCRIPTION[] descriptions);
            // Saves every global parameter of the Studio system, not only the ones this manager
            // touches.
            AudioParam[] array = new AudioParam[descriptions.Length];

            for(int x = 0; x < descriptions.Length; x++)
            {
                array[x].Name = descriptions[x].name;
                // The first out value is the set value and is discarded; the final value after
                // automation is what gets saved.
                FMODUnity.RuntimeManager.StudioSystem.getParameterByID(descriptions[x].id, out float _, out array[x].Value);
            }

            return array;
        }

        /// <summary>
        /// Set all values of <see cref="AudioParam"/> array to FMOD studio system
        /// </summary>
        /// <param name="parameters"></param>
        public static void SetLoadedData(AudioParam[] parameters)
        {
            foreach(var param in parameters)
            {
                // These two globals are never restored from a save and keep their current runtime
                // values.
                if("rubro".Equals(param.Name) || "dist_rubro".Equals(param.Name))
                    continue;

                FMODUnity.RuntimeManager.StudioSystem.setParameterByName(param.Name, param.Value, false); 
            }
        }

        /// <summary>
        /// Subscribe listeners needed for sound manager operation
        /// </summary>
        protected virtual void SubscribeListeners()
        {
            if(gameManager != null)
            {
                gameManager.OnPause += PauseOrPlay;
            }

            // Subscribed even when there is no gameManager, so locale banks still switch.
            LocalizationSettings.SelectedLocaleChanged += LoadLocaleBank;
        }

        /// <summary>
        /// Unload the other language banks and load a localization bank
        /// </summary>
        /// <param name="locale"></param>
        protected virtual void LoadLocaleBank(Locale locale)
        {
            // Unload other languages localized bank
            foreach(var localizedBank in localizedBanks)
            {
                // Keys are lowercase culture codes. A bank the new locale uses stays loaded, even
                // under another key, as "pt" and "pt-br" share one.
                if(localizedBank.Value != localizedBanks.GetValueOrDefault(locale.Identifier.Code.ToLower()) && FMODUnity.RuntimeManager.HasBankLoaded(localizedBank.Value))
                {
                    FMODUnity.RuntimeManager.UnloadBank(localizedBank.Value);
                }
            }

            // A locale with no bank mapping leaves the loaded banks unloaded and currentLocale
            // unchanged.
            if(localizedBanks.TryGetValue(locale.Identifier.Code.ToLower(), out string bankName))
            {
                if(!FMODUnity.RuntimeManager.HasBankLoaded(bankName))
                {
                    FMODUnity.RuntimeManager.LoadBank(bankName, false);
                }

                currentLocale = locale;
            }
        }

        /// <summary>
        /// UnSubscribe listeners needed for sound manager operation
        /// </summary>
        protected virtual void UnSubscribeListenersAndClear()
        {
            if(gameManager != null)
            {
                gameManager.OnPause -= PauseOrPlay;
            }

            // Release event instances
            if(groupsEventInstances.Count > 0)
            {
                foreach(var item in groupsEventInstances)
                {
                    item.Value.release();
                    // Clearing the handle makes later isValid checks fail on these copies.
                    item.Value.clearHandle();
                }

                groupsEventInstances.Clear();
            }

            if(pauseInstance.isValid())
            {
                pauseInstance.release();
            }

            // Must match the subscription in SubscribeListeners, or the handler keeps a destroyed
            // asset alive.
            LocalizationSettings.SelectedLocaleChanged -= LoadLocaleBank;
        }
    }
}
