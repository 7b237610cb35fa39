// Stand-in for Unity's audio components (UnityEngine: AudioSource, AudioClip, AudioListener;
// UnityEngine.Audio: AudioMixerGroup). Playing prints "[Audio] play <clip>", which is what a player would hear.
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// A sound asset with a length in seconds.
    /// </summary>
    public class AudioClip : Object
    {
        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length { get; private set; }

        /// <summary>
        /// Host-side: makes a clip with a name and a length in seconds.
        /// </summary>
        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    /// <summary>
    /// Plays a clip; it plays for the clip's length over the frames.
    /// </summary>
    public class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        private float time;

        /// <summary>
        /// The clip Play plays.
        /// </summary>
        public AudioClip clip;

        /// <summary>
        /// The mixer group the sound goes to.
        /// </summary>
        public AudioMixerGroup outputAudioMixerGroup;

        /// <summary>
        /// True while the clip plays and is not paused.
        /// </summary>
        public bool isPlaying => playing && !paused;

        /// <summary>
        /// Plays the clip from its start. Does nothing without a clip or while disabled.
        /// </summary>
        public void Play()
        {
            if (clip == null || !isActiveAndEnabled)
            {
                return;
            }
            playing = true;
            paused = false;
            time = 0f;
            Console.WriteLine($"[Audio] play {clip.name}");
        }

        /// <summary>
        /// Holds the clip at its current time.
        /// </summary>
        public void Pause()
        {
            paused = playing;
        }

        /// <summary>
        /// Continues a paused clip.
        /// </summary>
        public void UnPause()
        {
            paused = false;
        }

        /// <summary>
        /// Plays a clip once at a position in the world.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            if (clip != null)
            {
                Console.WriteLine($"[Audio] play {clip.name}");
            }
        }

        void OnDisable()
        {
            playing = false;
        }

        void Update()
        {
            if (isPlaying && !AudioListener.pause)
            {
                time += Time.deltaTime;
                playing = clip != null && time < clip.length;
            }
        }
    }

    /// <summary>
    /// The ears of the scene.
    /// </summary>
    public class AudioListener : Behaviour
    {
        /// <summary>
        /// While true, no audio source advances.
        /// </summary>
        public static bool pause;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// A group of an audio mixer that sounds are routed to.
    /// </summary>
    public class AudioMixerGroup : Object
    {
    }
}
