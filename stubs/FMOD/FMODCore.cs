// Stand-in for the FMOD core API (namespace FMOD): results, GUIDs, sound modes, sounds and the core system
// that creates them, 3D attributes and native strings. Sounds are handles kept in the studio registry.
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace FMOD
{
    /// <summary>Result code every call returns.</summary>
    public enum RESULT
    {
        OK,
        ERR_INVALID_HANDLE,
        ERR_INVALID_PARAM,
        ERR_EVENT_NOTFOUND
    }

    /// <summary>Flags for how a sound is created.</summary>
    [Flags]
    public enum MODE : uint
    {
        LOOP_NORMAL = 0x2,
        CREATECOMPRESSEDSAMPLE = 0x200,
        NONBLOCKING = 0x10000
    }

    /// <summary>A globally unique id; all zero for "none".</summary>
    public struct GUID
    {
        public int Data1, Data2, Data3, Data4;

        /// <summary>True when every part is zero (no object has this id).</summary>
        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;
    }

    /// <summary>Position of a sound in the world.</summary>
    public struct ATTRIBUTES_3D
    {
        /// <summary>World position.</summary>
        public Vector3 position;
    }

    /// <summary>Extra information for creating a sound (nothing is needed by this stand-in).</summary>
    public struct CREATESOUNDEXINFO
    {
    }

    /// <summary>A pointer to a native UTF-8 string, as callbacks receive it.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StringWrapper
    {
        private IntPtr pointer;

        internal StringWrapper(IntPtr utf8)
        {
            pointer = utf8;
        }

        internal IntPtr Pointer => pointer;

        /// <summary>Reads the native string.</summary>
        public static explicit operator string(StringWrapper wrapper) => Marshal.PtrToStringUTF8(wrapper.pointer);
    }

    /// <summary>A sound created by the core system.</summary>
    public struct Sound
    {
        /// <summary>Native handle of the sound.</summary>
        public IntPtr handle;

        /// <summary>Wraps a handle (e.g. one read from programmer sound properties).</summary>
        public Sound(IntPtr ptr)
        {
            handle = ptr;
        }

        /// <summary>Frees the sound; fails for an unknown or already released handle.</summary>
        public RESULT release() => Studio.StudioState.Sounds.Remove(handle) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
    }

    /// <summary>The core (low level) system.</summary>
    public struct System
    {
        /// <summary>Creates a sound from a file name or audio table entry.</summary>
        public RESULT createSound(string name, MODE mode, ref CREATESOUNDEXINFO exinfo, out Sound sound)
        {
            sound = default;
            if (string.IsNullOrEmpty(name))
            {
                return RESULT.ERR_INVALID_PARAM;
            }

            sound = new Sound(Studio.StudioState.NewHandle());
            Studio.StudioState.Sounds.Add(sound.handle);
            return RESULT.OK;
        }
    }
}
