/*
 * Plays an event attached to its GameObject from Start until the object is disabled. It also
 * provides the static callback that FMODEventRef registers for its own events. On request, the
 * callback looks up a programmer instrument's name in the loaded audio tables, creates that sound
 * and writes its handle back to FMOD, then releases the sound when FMOD asks for its destruction.
 */
using AOT;
using FMOD.Studio;
using FMODUnity;
using System.Runtime.InteropServices;
using UnityEngine;


namespace AudioGame.Audio.FMOD
{
    public class FMODIdleBehavior : MonoBehaviour
    {
        /// <summary>
        /// The event to play; when it is unset, Start only logs a warning.
        /// </summary>
        public EventReference eventRef;

        EventInstance currentAudio;

        /// <summary>
        /// The callback handed to FMOD, held for as long as the game runs so native code never calls
        /// a collected delegate.
        /// </summary>
        public static readonly EVENT_CALLBACK VOCallbackHandle = new EVENT_CALLBACK(VOCallback);

        void Start()
        {
            StartIdleBehavior();
        }

        /// <summary>
        /// Stops the idle sound when the object is turned off or destroyed.
        /// </summary>
        void OnDisable()
        {
            // Lets the event fade out instead of cutting it off.
            currentAudio.stop(STOP_MODE.ALLOWFADEOUT);
        }

        private void StartIdleBehavior()
        {
            if (eventRef.IsNull)
            {
                Debug.LogWarningFormat($"No FMOD EventReference for object '{name}'.");
                return;
            }

            currentAudio = RuntimeManager.CreateInstance(eventRef);
            // Attaching the instance makes the event follow this transform's position.
            RuntimeManager.AttachInstanceToGameObject(currentAudio, transform);

            currentAudio.getDescription(out var desc);
            // Registered for every callback type, though VOCallback only acts on programmer-sound
            // creation and destruction.
            desc.setCallback(VOCallbackHandle, EVENT_CALLBACK_TYPE.ALL);

            currentAudio.setCallback(VOCallbackHandle, EVENT_CALLBACK_TYPE.ALL);

            currentAudio.start();
            // Released right after starting, so FMOD frees the instance once it stops; OnDisable
            // still uses the stored handle to stop it.
            currentAudio.release();
        }

        #region [Initializes ProgrammerSounds]
        // https://qa.fmod.com/t/programmer-instruments-in-timeline-assets/16184
        // https://www.fmod.com/docs/2.02/api/examples-programmer-sound.html#main_window_hllinkthe_listening_example
        // Programmer instruments in timeline assets
        [MonoPInvokeCallback(typeof(EVENT_CALLBACK))]
        public static global::FMOD.RESULT VOCallback(EVENT_CALLBACK_TYPE type, System.IntPtr instancePtr, System.IntPtr parameterPtr)
        {
            // Wraps the native instance pointer in a managed handle; the description path is used
            // only for log text.
            EventInstance instance = new EventInstance(instancePtr);

            instance.getDescription(out var desc);
            desc.getPath(out var path);

            switch (type)
            {
                // FMOD is asking for a sound for a programmer instrument, and the instrument's
                // name is the key into the loaded audio tables.
                case EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND:
                    {

                        // The sound loops, is kept compressed in memory and loads without
                        // blocking; these flags are combined with the mode from the table entry.
                        var loopMode = global::FMOD.MODE.LOOP_NORMAL | global::FMOD.MODE.CREATECOMPRESSEDSAMPLE | global::FMOD.MODE.NONBLOCKING;
                        var parameter = (PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(PROGRAMMER_SOUND_PROPERTIES)); //"ptr to this function, struct"
                        var soundKey = (string)parameter.name;


                        // Any non-OK lookup result, such as a key missing from the tables, leaves
                        // the instrument without a sound and is only logged.
                        var keyResult = RuntimeManager.StudioSystem.getSoundInfo(soundKey, out SOUND_INFO soundInfo);
                        if (keyResult != global::FMOD.RESULT.OK)
                        {
                            Debug.Log($"Programmer sound creation failed for asset '{soundKey}' at '{path}' with keyResult: {keyResult}");
                        }
                        else
                        {
                            var soundResult = RuntimeManager.CoreSystem.createSound(soundInfo.name_or_data, loopMode | soundInfo.mode, ref soundInfo.exinfo, out global::FMOD.Sound sound);
                            if (soundResult != global::FMOD.RESULT.OK)
                            {
                                Debug.Log($"Programmer sound creation failed for asset '{soundKey}' at '{path}' with soundResult: {soundResult}");
                            }
                            else
                            {
                                parameter.sound = sound.handle;
                                parameter.subsoundIndex = soundInfo.subsoundindex;
                                // Writing the struct back to the native pointer is what hands the
                                // sound to FMOD; changing only the managed copy would have no
                                // effect.
                                Marshal.StructureToPtr(parameter, parameterPtr, false);
                                // Log lines are suppressed for events whose path contains 'Idle'.
                                if (!path.Contains("Idle")) Debug.Log($"Created programmer sound for asset '{soundKey}' at '{path}'");
                            }
                        }
                    }
                    break;
                // Releases the sound created above, rebuilt from the handle FMOD passes back.
                case EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND:
                    {
                        var parameter = (PROGRAMMER_SOUND_PROPERTIES)Marshal.PtrToStructure(parameterPtr, typeof(PROGRAMMER_SOUND_PROPERTIES));
                        var soundKey = (string)parameter.name;
                        var sound = new global::FMOD.Sound(parameter.sound);
                        sound.release();
                        if (!path.Contains("Idle")) Debug.Log($"Destroyed programmer sound for asset '{soundKey}' at '{path}'");
                    }
                    break;
            }
            // OK is returned in every case, including failed lookups.
            return global::FMOD.RESULT.OK;
        }
        #endregion
    }
}
