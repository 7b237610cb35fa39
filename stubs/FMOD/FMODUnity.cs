// Stand-in for the FMOD for Unity integration (namespace FMODUnity): event references, the runtime manager
// (instances, buses, banks, the studio and core systems), the emitter and listener components, utilities.
// The host-side Declare* methods stand for the content of the FMOD Studio banks; Reset clears it all.
using System;
using System.Linq;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>A reference to an event by its path (e.g. "event:/Hall/Description").</summary>
    [Serializable]
    public struct EventReference
    {
        /// <summary>The event's path.</summary>
        public string Path;

        /// <summary>True when no event is referenced.</summary>
        public bool IsNull => string.IsNullOrEmpty(Path);
    }

    /// <summary>Marks a string field as the name of an FMOD parameter.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ParamRefAttribute : PropertyAttribute
    {
    }

    /// <summary>Thrown for an unknown bus path.</summary>
    public class BusNotFoundException : Exception
    {
    }

    /// <summary>Entry point to FMOD: instances, buses, banks and the two systems.</summary>
    public static class RuntimeManager
    {
        /// <summary>The studio system (global parameters, audio tables).</summary>
        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();

        /// <summary>The core system (sounds).</summary>
        public static FMOD.System CoreSystem => new FMOD.System();

        /// <summary>A new instance of the event; an invalid one for an empty or undeclared reference.</summary>
        public static EventInstance CreateInstance(EventReference eventReference)
        {
            if (eventReference.IsNull || !StudioState.Events.TryGetValue(eventReference.Path, out var def))
            {
                return new EventInstance();
            }

            var state = new InstanceState { Handle = StudioState.NewHandle(), Def = def };
            StudioState.Instances.Add(state.Handle, state);
            return new EventInstance(state.Handle);
        }

        /// <summary>Plays the event once and lets it go.</summary>
        public static void PlayOneShot(EventReference eventReference)
        {
            var instance = CreateInstance(eventReference);
            instance.start();
            instance.release();
        }

        /// <summary>The bus at a path; an invalid one when unknown.</summary>
        public static Bus GetBus(string path) => new Bus { path = path };

        /// <summary>The VCA at a path; an invalid one when unknown.</summary>
        public static VCA GetVCA(string path) => new VCA { path = path };

        /// <summary>Places the instance at the object's position.</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
        }

        /// <summary>Loads a bank by name (its audio tables become available).</summary>
        public static void LoadBank(string bankName, bool loadSamples = false) => StudioState.LoadedBanks.Add(bankName);

        /// <summary>Unloads a bank by name.</summary>
        public static void UnloadBank(string bankName) => StudioState.LoadedBanks.Remove(bankName);

        /// <summary>Whether a bank is loaded.</summary>
        public static bool HasBankLoaded(string loadedBank) => StudioState.LoadedBanks.Contains(loadedBank);

        /// <summary>
        /// [Host] Declares an event: length in seconds (0 loops until stopped), the bus it routes to ("bus:/"
        /// when null; the bus and those above it are declared too), an optional programmer sound key and
        /// its parameters (labels may be null). Only declared parameters can be set on its instances.
        /// </summary>
        public static void DeclareEvent(string path, float length, string bus = null, string programmerKey = null,
                                        params (string name, string[] labels)[] parameters)
        {
            bus = StudioState.EnsureBus(bus ?? StudioState.MasterBus).Path;
            StudioState.Events[path] = new EventDef
            {
                Path = path,
                Length = length,
                Bus = bus,
                ProgrammerKey = programmerKey,
                Parameters = parameters.Select(p => StudioState.NewParameter(p.name, 0f, p.labels)).ToList()
            };
        }

        /// <summary>[Host] Declares a global parameter with its default value and optional labels.</summary>
        public static void DeclareGlobalParameter(string name, float defaultValue = 0f, params string[] labels)
        {
            StudioState.Globals.RemoveAll(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            StudioState.Globals.Add(StudioState.NewParameter(name, defaultValue, labels));
        }

        /// <summary>[Host] Declares a bus (and those above it) with its initial volume.</summary>
        public static void DeclareBus(string path, float volume = 1f) => StudioState.EnsureBus(path).Volume = volume;

        /// <summary>[Host] Declares a VCA with its initial volume.</summary>
        public static void DeclareVCA(string path, float volume = 1f) => StudioState.Vcas[path] = volume;

        /// <summary>
        /// [Host] Declares audio table keys (for getSoundInfo), found while the bank is loaded, or always
        /// when bank is null.
        /// </summary>
        public static void DeclareAudioTable(string bank, params string[] keys)
        {
            foreach (var key in keys)
            {
                StudioState.AudioTable[key] = bank;
            }
        }

        /// <summary>[Host] Forgets every declaration, loaded bank, instance and sound (for tests).</summary>
        public static void Reset() => StudioState.Reset();
    }

    /// <summary>Helpers of the integration.</summary>
    public static class RuntimeUtils
    {
        /// <summary>3D attributes at a position.</summary>
        public static ATTRIBUTES_3D To3DAttributes(Vector3 position) => new ATTRIBUTES_3D { position = position };

        /// <summary>Logs an error.</summary>
        public static void DebugLogError(string message) => Debug.LogError(message);

        /// <summary>Logs a formatted error.</summary>
        public static void DebugLogErrorFormat(string format, params object[] args) => Debug.LogErrorFormat(format, args);

        /// <summary>Logs a warning.</summary>
        public static void DebugLogWarning(string message) => Debug.LogWarning(message);
    }

    /// <summary>A component that plays an event from its object.</summary>
    public class StudioEventEmitter : MonoBehaviour
    {
        /// <summary>The event to play.</summary>
        public EventReference EventReference;

        private EventInstance instance;

        /// <summary>The instance Play made (invalid before, or once released and stopped).</summary>
        public EventInstance EventInstance => instance;

        /// <summary>Starts the event, making an instance when there is no valid one.</summary>
        public void Play()
        {
            if (EventReference.IsNull)
            {
                return;
            }

            if (!instance.isValid())
            {
                instance = RuntimeManager.CreateInstance(EventReference);
                RuntimeManager.AttachInstanceToGameObject(instance, transform);
            }

            instance.start();
        }

        /// <summary>Stops the event.</summary>
        public void Stop() => instance.stop(STOP_MODE.ALLOWFADEOUT);

        private void OnDestroy()
        {
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
        }
    }

    /// <summary>Marks the object that hears (normally on the main camera).</summary>
    public class StudioListener : MonoBehaviour
    {
    }
}
