// Stand-in for the FMOD Studio API (namespace FMOD.Studio): event instances and descriptions, buses, VCAs,
// the studio system with its global parameters and audio tables, and the types their calls use.
// Handles are looked up in StudioState; a stale or empty handle answers ERR_INVALID_HANDLE.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace FMOD.Studio
{
    /// <summary>Playback state of an event instance.</summary>
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STARTING,
        STOPPED
    }

    /// <summary>How an event stops (this stand-in has no fades: both stop at once).</summary>
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>Kinds of event callbacks.</summary>
    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATE_PROGRAMMER_SOUND = 0x1,
        DESTROY_PROGRAMMER_SOUND = 0x2,
        ALL = 0xFFFFFFFF
    }

    /// <summary>An event callback: type, the instance's handle and a pointer to the type's properties.</summary>
    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    /// <summary>Id of a parameter.</summary>
    public struct PARAMETER_ID
    {
        public uint data1;
    }

    /// <summary>Description of a parameter.</summary>
    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
        public GUID guid;
        public float defaultvalue;
    }

    /// <summary>What a CREATE/DESTROY_PROGRAMMER_SOUND callback receives: the instrument's key and the sound to play.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PROGRAMMER_SOUND_PROPERTIES
    {
        public StringWrapper name;
        public IntPtr sound;
        public int subsoundIndex;
    }

    /// <summary>An audio table entry, ready for the core system's createSound.</summary>
    public struct SOUND_INFO
    {
        public string name_or_data;
        public MODE mode;
        public CREATESOUNDEXINFO exinfo;
        public int subsoundindex;
    }

    /// <summary>A playable copy of an event. A value type: copies share the state behind the handle.</summary>
    public struct EventInstance
    {
        /// <summary>Handle of the instance (zero for none).</summary>
        public IntPtr handle;

        /// <summary>Wraps a handle (e.g. the one a callback receives).</summary>
        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        private InstanceState State => StudioState.Find(handle);

        /// <summary>True while the instance exists (a released one goes away once stopped).</summary>
        public bool isValid() => State != null;

        /// <summary>Forgets the handle in this copy.</summary>
        public void clearHandle() => handle = IntPtr.Zero;

        /// <summary>Starts (or restarts) the event.</summary>
        public RESULT start() => StudioState.Run(State, s => s.Start());

        /// <summary>Stops the event.</summary>
        public RESULT stop(STOP_MODE mode) => StudioState.Run(State, s => s.Stop());

        /// <summary>Marks the instance for release: it goes away now if stopped, or when it stops.</summary>
        public RESULT release() => StudioState.Run(State, s =>
        {
            s.Released = true;
            if (!s.Playing)
            {
                s.Stop();
            }
        });

        /// <summary>Pauses or resumes the instance; paused time does not count toward its length.</summary>
        public RESULT setPaused(bool paused) => StudioState.Run(State, s => s.Paused = paused);

        /// <summary>The instance's own pause flag.</summary>
        public RESULT getPaused(out bool paused)
        {
            var state = State;
            paused = state != null && state.Paused;
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>PLAYING from start until stopped or past its length; STOPPED otherwise and for an invalid handle.</summary>
        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            var s = State;
            state = s != null && s.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return s == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>Sets one of the event's parameters.</summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            var state = State;
            var parameter = StudioState.Find(state?.Def.Parameters, name);
            return StudioState.Run(parameter, p => state.Set(p, value), state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.ERR_EVENT_NOTFOUND);
        }

        /// <summary>Sets a labelled parameter to the index of a label.</summary>
        public RESULT setParameterByIDWithLabel(PARAMETER_ID id, string label, bool ignoreseekspeed = false)
        {
            var state = State;
            var parameter = StudioState.Find(state?.Def.Parameters, id);
            int index = parameter == null ? -1 : Array.IndexOf(parameter.Labels, label);
            return parameter != null && index < 0 ? RESULT.ERR_INVALID_PARAM
                : StudioState.Run(parameter, p => state.Set(p, index), state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.ERR_EVENT_NOTFOUND);
        }

        /// <summary>Reads a parameter: the value set on this instance, or its default.</summary>
        public RESULT getParameterByName(string name, out float value)
        {
            var state = State;
            var parameter = StudioState.Find(state?.Def.Parameters, name);
            value = parameter == null ? 0f : state.Values.TryGetValue(parameter, out var set) ? set : parameter.Default;
            return state == null ? RESULT.ERR_INVALID_HANDLE : parameter == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }

        /// <summary>Places the instance in the world.</summary>
        public RESULT set3DAttributes(ATTRIBUTES_3D attributes) => StudioState.Run(State, s => s.Attributes = attributes);

        /// <summary>Sets the callback for the types in the mask (it takes precedence over the description's).</summary>
        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask) => StudioState.Run(State, s =>
        {
            s.Callback = callback;
            s.Mask = callbackmask;
        });

        /// <summary>The event the instance plays.</summary>
        public RESULT getDescription(out EventDescription description)
        {
            var state = State;
            description = new EventDescription { def = state?.Def };
            return state == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>A declared event: its path, parameters and callback.</summary>
    public struct EventDescription
    {
        internal EventDef def;

        /// <summary>Number of the event's parameters.</summary>
        public RESULT getParameterDescriptionCount(out int count)
        {
            count = def?.Parameters.Count ?? 0;
            return def == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>The parameter at an index, in declaration order.</summary>
        public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
        {
            bool found = def != null && index >= 0 && index < def.Parameters.Count;
            parameter = found ? def.Parameters[index].Describe() : default;
            return found ? RESULT.OK : RESULT.ERR_INVALID_PARAM;
        }

        /// <summary>One label of a labelled parameter.</summary>
        public RESULT getParameterLabelByID(PARAMETER_ID id, int labelindex, out string label)
        {
            var parameter = def == null ? null : StudioState.Find(def.Parameters, id);
            label = parameter != null && labelindex >= 0 && labelindex < parameter.Labels.Length ? parameter.Labels[labelindex] : null;
            return label == null ? RESULT.ERR_INVALID_PARAM : RESULT.OK;
        }

        /// <summary>The event's path, e.g. "event:/Hall/Description".</summary>
        public RESULT getPath(out string path)
        {
            path = def?.Path;
            return def == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>Sets the callback for instances of this event that have none of their own.</summary>
        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask) => StudioState.Run(def, d =>
        {
            d.Callback = callback;
            d.Mask = callbackmask;
        });
    }

    /// <summary>A mixer bus; it carries the events routed to its path and to its sub-buses.</summary>
    public struct Bus
    {
        internal string path;

        private BusDef Def
        {
            get
            {
                StudioState.Tick();
                return path != null && StudioState.Buses.TryGetValue(path, out var bus) ? bus : null;
            }
        }

        /// <summary>True for a declared bus.</summary>
        public bool isValid() => Def != null;

        /// <summary>Pauses or resumes the bus's events.</summary>
        public RESULT setPaused(bool paused) => StudioState.Run(Def, b => b.Paused = paused);

        /// <summary>Stops every playing event the bus carries.</summary>
        public RESULT stopAllEvents(STOP_MODE stopmode) => StudioState.Run(Def, b =>
        {
            foreach (var state in StudioState.Instances.Values.Where(s => s.Playing && StudioState.Covers(b.Path, s.Def.Bus)).ToArray())
            {
                state.Stop();
            }
        });

        /// <summary>Sets the bus's volume (1 = as authored).</summary>
        public RESULT setVolume(float volume) => StudioState.Run(Def, b => b.Volume = volume);

        /// <summary>The volume set, and the final volume after the buses it routes into.</summary>
        public RESULT getVolume(out float volume, out float finalvolume)
        {
            var bus = Def;
            volume = finalvolume = bus?.Volume ?? 0f;
            for (string p = bus?.Path; p != null && p != StudioState.MasterBus;)
            {
                p = StudioState.Parent(p);
                finalvolume *= StudioState.Buses.TryGetValue(p, out var parent) ? parent.Volume : 1f;
            }

            return bus == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>The bus's path, e.g. "bus:/Music_Master".</summary>
        public RESULT getPath(out string path)
        {
            path = Def?.Path;
            return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }

    /// <summary>A VCA (a volume control over several buses).</summary>
    public struct VCA
    {
        internal string path;

        /// <summary>True for a declared VCA.</summary>
        public bool isValid() => path != null && StudioState.Vcas.ContainsKey(path);

        /// <summary>The VCA's volume (set and final are the same here).</summary>
        public RESULT getVolume(out float volume, out float finalvolume)
        {
            bool valid = isValid();
            volume = finalvolume = valid ? StudioState.Vcas[path] : 0f;
            return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    /// <summary>The studio system: global parameters and audio tables.</summary>
    public struct System
    {
        /// <summary>Description of a global parameter (a found one has a non-null guid).</summary>
        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            var found = StudioState.Find(StudioState.Globals, name);
            parameter = found?.Describe() ?? default;
            return found == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }

        /// <summary>Descriptions of every global parameter, in declaration order.</summary>
        public RESULT getParameterDescriptionList(out PARAMETER_DESCRIPTION[] array)
        {
            array = StudioState.Globals.Select(p => p.Describe()).ToArray();
            return RESULT.OK;
        }

        /// <summary>A global parameter's value and final value (the same here).</summary>
        public RESULT getParameterByID(PARAMETER_ID id, out float value, out float finalvalue) =>
            Read(StudioState.Find(StudioState.Globals, id), out value, out finalvalue);

        /// <summary>A global parameter's value and final value (the same here).</summary>
        public RESULT getParameterByName(string name, out float value, out float finalvalue) =>
            Read(StudioState.Find(StudioState.Globals, name), out value, out finalvalue);

        /// <summary>Sets a global parameter.</summary>
        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            return Write(StudioState.Find(StudioState.Globals, id), value);
        }

        /// <summary>Sets a global parameter.</summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            return Write(StudioState.Find(StudioState.Globals, name), value);
        }

        /// <summary>Looks a key up in the audio tables of the loaded banks (or in bank-less tables).</summary>
        public RESULT getSoundInfo(string key, out SOUND_INFO info)
        {
            info = default;
            if (key == null || !StudioState.AudioTable.TryGetValue(key, out var bank) || (bank != null && !StudioState.LoadedBanks.Contains(bank)))
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }

            info.name_or_data = key;
            return RESULT.OK;
        }

        private static RESULT Read(ParamDef parameter, out float value, out float finalvalue)
        {
            value = finalvalue = parameter?.Value ?? 0f;
            return parameter == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }

        private static RESULT Write(ParamDef parameter, float value) => StudioState.Run(parameter, p => p.Value = value, RESULT.ERR_EVENT_NOTFOUND);
    }
}
