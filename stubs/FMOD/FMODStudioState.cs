// Stand-in for what FMOD Studio holds at run time (FMOD.Studio): the banks' content the host declares
// (events, parameters, buses, VCAs, audio tables) and the live event instances behind the handles.
// Instances advance with UnityEngine.Time.time whenever the game calls into FMOD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    /// <summary>A declared parameter, of an event or global (a global one also holds its current value).</summary>
    internal sealed class ParamDef
    {
        public string Name;
        public PARAMETER_ID Id;
        public float Default, Value;
        public string[] Labels;

        /// <summary>The description the API hands out.</summary>
        public PARAMETER_DESCRIPTION Describe() =>
            new PARAMETER_DESCRIPTION { name = Name, id = Id, guid = new GUID { Data1 = (int)Id.data1 }, defaultvalue = Default };

        /// <summary>A value as a player would read it: its label when it has one.</summary>
        public string Format(float value)
        {
            int index = (int)value;
            return index == value && index >= 0 && index < Labels.Length ? Labels[index] : value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>A declared event.</summary>
    internal sealed class EventDef
    {
        public string Path, Bus, ProgrammerKey;
        public float Length;
        public List<ParamDef> Parameters = new List<ParamDef>();
        public EVENT_CALLBACK Callback;
        public EVENT_CALLBACK_TYPE Mask;
    }

    /// <summary>A declared bus.</summary>
    internal sealed class BusDef
    {
        public string Path;
        public float Volume = 1f;
        public bool Paused;
    }

    /// <summary>A live event instance.</summary>
    internal sealed class InstanceState
    {
        public IntPtr Handle;
        public EventDef Def;
        public bool Playing, Paused, Released;
        public float Elapsed;
        public Dictionary<ParamDef, float> Values = new Dictionary<ParamDef, float>();
        public EVENT_CALLBACK Callback;
        public EVENT_CALLBACK_TYPE Mask;
        public ATTRIBUTES_3D Attributes;
        private IntPtr soundProperties;

        /// <summary>Starts (or restarts) playback, prints what is heard and asks for the programmer sound.</summary>
        public void Start()
        {
            Halt();
            Playing = true;
            Elapsed = 0f;
            string set = string.Join(", ", Values.Select(v => v.Key.Name + "=" + v.Key.Format(v.Value)));
            Console.WriteLine("[FMOD] play " + Def.Path + (set.Length > 0 ? " (" + set + ")" : ""));

            if (Def.ProgrammerKey != null)
            {
                var properties = new PROGRAMMER_SOUND_PROPERTIES { name = new StringWrapper(Marshal.StringToCoTaskMemUTF8(Def.ProgrammerKey)) };
                soundProperties = Marshal.AllocHGlobal(Marshal.SizeOf<PROGRAMMER_SOUND_PROPERTIES>());
                Marshal.StructureToPtr(properties, soundProperties, false);
                Raise(EVENT_CALLBACK_TYPE.CREATE_PROGRAMMER_SOUND, soundProperties);
            }
        }

        /// <summary>Ends playback; a released instance then goes away.</summary>
        public void Stop()
        {
            Halt();
            if (Released)
            {
                StudioState.Instances.Remove(Handle);
            }
        }

        /// <summary>Sets a parameter; "skip" at 1 or more ends the event.</summary>
        public void Set(ParamDef parameter, float value)
        {
            Values[parameter] = value;
            if (value >= 1f && string.Equals(parameter.Name, "skip", StringComparison.OrdinalIgnoreCase))
            {
                Stop();
            }
        }

        private void Halt()
        {
            if (!Playing)
            {
                return;
            }

            Playing = false;
            if (soundProperties != IntPtr.Zero)
            {
                IntPtr pointer = soundProperties;
                soundProperties = IntPtr.Zero;
                Raise(EVENT_CALLBACK_TYPE.DESTROY_PROGRAMMER_SOUND, pointer);
                Marshal.FreeCoTaskMem(Marshal.PtrToStructure<PROGRAMMER_SOUND_PROPERTIES>(pointer).name.Pointer);
                Marshal.FreeHGlobal(pointer);
            }
        }

        private void Raise(EVENT_CALLBACK_TYPE type, IntPtr parameters)
        {
            // The instance's own callback wins over the one set on its description.
            var (callback, mask) = Callback != null ? (Callback, Mask) : (Def.Callback, Def.Mask);
            if (callback != null && (mask & type) != 0)
            {
                callback(type, Handle, parameters);
            }
        }
    }

    /// <summary>Everything FMOD holds: declarations, loaded banks, instances and sounds.</summary>
    internal static class StudioState
    {
        public const string MasterBus = "bus:/";
        public static readonly Dictionary<string, EventDef> Events = new Dictionary<string, EventDef>(StringComparer.OrdinalIgnoreCase);
        public static readonly List<ParamDef> Globals = new List<ParamDef>();
        public static readonly Dictionary<string, BusDef> Buses = new Dictionary<string, BusDef>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, float> Vcas = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, string> AudioTable = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static readonly HashSet<string> LoadedBanks = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<IntPtr, InstanceState> Instances = new Dictionary<IntPtr, InstanceState>();
        public static readonly HashSet<IntPtr> Sounds = new HashSet<IntPtr>();
        private static long nextHandle = 1;
        private static uint nextParameterId = 1;
        private static float lastTick;

        public static IntPtr NewHandle() => new IntPtr(nextHandle++);

        public static ParamDef NewParameter(string name, float defaultValue, string[] labels) =>
            new ParamDef { Name = name, Id = new PARAMETER_ID { data1 = nextParameterId++ }, Default = defaultValue, Value = defaultValue, Labels = labels ?? Array.Empty<string>() };

        public static ParamDef Find(List<ParamDef> parameters, string name) =>
            parameters?.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        public static ParamDef Find(List<ParamDef> parameters, PARAMETER_ID id) => parameters?.Find(p => p.Id.Equals(id));

        /// <summary>The live instance behind a handle, after bringing every instance up to the current time.</summary>
        public static InstanceState Find(IntPtr handle)
        {
            Tick();
            return Instances.TryGetValue(handle, out var state) ? state : null;
        }

        /// <summary>Runs an action on a live object; the missing result when there is none.</summary>
        public static RESULT Run<T>(T target, Action<T> action, RESULT missing = RESULT.ERR_INVALID_HANDLE) where T : class
        {
            if (target == null)
            {
                return missing;
            }

            action(target);
            return RESULT.OK;
        }

        /// <summary>Adds the time since the last call to every playing, unpaused instance and ends those past their length.</summary>
        public static void Tick()
        {
            float now = UnityEngine.Time.time;
            float delta = Math.Max(0f, now - lastTick);
            lastTick = now;
            foreach (var state in Instances.Values.ToArray())
            {
                if (!state.Playing)
                {
                    continue;
                }

                if (!IsPaused(state))
                {
                    state.Elapsed += delta;
                }

                if (state.Def.Length > 0f && state.Elapsed >= state.Def.Length)
                {
                    state.Stop();
                }
            }
        }

        /// <summary>Paused by itself or by a paused bus it routes through.</summary>
        public static bool IsPaused(InstanceState state) => state.Paused || Buses.Values.Any(b => b.Paused && Covers(b.Path, state.Def.Bus));

        /// <summary>Whether a bus carries events routed to eventBus (itself or one of its sub-buses).</summary>
        public static bool Covers(string bus, string eventBus) =>
            bus == MasterBus || string.Equals(bus, eventBus, StringComparison.OrdinalIgnoreCase)
            || eventBus.StartsWith(bus.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase);

        /// <summary>The bus a bus routes into ("bus:/" for a top-level one).</summary>
        public static string Parent(string bus)
        {
            int slash = bus.LastIndexOf('/');
            return slash <= MasterBus.Length - 1 ? MasterBus : bus.Substring(0, slash);
        }

        /// <summary>Declares a bus and the buses above it (volume 1) when missing.</summary>
        public static BusDef EnsureBus(string path)
        {
            for (string p = path; !Buses.ContainsKey(p); p = Parent(p))
            {
                Buses[p] = new BusDef { Path = p };
                if (p == MasterBus)
                {
                    break;
                }
            }

            return Buses[path];
        }

        public static void Reset()
        {
            Events.Clear();
            Globals.Clear();
            Buses.Clear();
            Vcas.Clear();
            AudioTable.Clear();
            LoadedBanks.Clear();
            Instances.Clear();
            Sounds.Clear();
            lastTick = 0f;
        }
    }
}
