// Stand-in for Unity's PlayableDirector (UnityEngine.Playables) and Timeline assets (UnityEngine.Timeline):
// a director plays its timeline for the asset's duration over the frames, then stops and raises stopped.
using System;
using System.Collections.Generic;

namespace UnityEngine.Playables
{
    /// <summary>
    /// Playback state of a director. A stopped director reports Paused, as in Unity.
    /// </summary>
    public enum PlayState
    {
        Paused,
        Playing
    }

    /// <summary>
    /// An asset a director can play, with its length in seconds.
    /// </summary>
    public class PlayableAsset : ScriptableObject
    {
        /// <summary>
        /// Length in seconds (host-settable).
        /// </summary>
        public double duration { get; set; }
    }

    /// <summary>
    /// Plays a playable asset over the frames.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
        private bool running;
        private bool paused;
        private double time;

        /// <summary>
        /// The asset to play.
        /// </summary>
        public PlayableAsset playableAsset;

        /// <summary>
        /// When true, playback starts whenever the director is enabled.
        /// </summary>
        public bool playOnAwake = true;

        /// <summary>
        /// Raised when playback stops, at its end or through Stop (also when the director is disabled).
        /// </summary>
        public event Action<PlayableDirector> stopped;

        /// <summary>
        /// Playing while running and not paused; Paused otherwise.
        /// </summary>
        public PlayState state => running && !paused ? PlayState.Playing : PlayState.Paused;

        /// <summary>
        /// Starts playback from the beginning, or continues a paused one. Does nothing without an asset.
        /// </summary>
        public void Play()
        {
            if (playableAsset == null)
            {
                return;
            }
            if (!running)
            {
                running = true;
                time = 0;
                Console.WriteLine($"[Timeline] play {gameObject.name}");
            }
            paused = false;
        }

        /// <summary>
        /// Holds a running playback at its current time.
        /// </summary>
        public void Pause()
        {
            paused = running;
        }

        /// <summary>
        /// Continues a paused playback.
        /// </summary>
        public void Resume()
        {
            paused = false;
        }

        /// <summary>
        /// Ends a running playback and raises stopped.
        /// </summary>
        public void Stop()
        {
            if (!running)
            {
                return;
            }
            running = false;
            paused = false;
            stopped?.Invoke(this);
        }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void OnDisable()
        {
            Stop();
        }

        void Update()
        {
            if (running && !paused)
            {
                time += Time.deltaTime;
                if (time >= playableAsset.duration)
                {
                    Stop();
                }
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    /// <summary>
    /// A timeline: a duration and its output tracks.
    /// </summary>
    public class TimelineAsset : PlayableAsset
    {
        [SerializeField] private List<TrackAsset> tracks = new List<TrackAsset>();

        /// <summary>
        /// Number of output tracks.
        /// </summary>
        public int outputTrackCount => tracks.Count;

        /// <summary>
        /// The output track at an index.
        /// </summary>
        public TrackAsset GetOutputTrack(int index) => tracks[index];

        /// <summary>
        /// All output tracks, in order.
        /// </summary>
        public IEnumerable<TrackAsset> GetOutputTracks() => tracks.ToArray();

        /// <summary>
        /// Host-side: adds a new output track of type T at the end.
        /// </summary>
        public T CreateTrack<T>() where T : TrackAsset
        {
            var track = ScriptableObject.CreateInstance<T>();
            tracks.Add(track);
            return track;
        }
    }

    /// <summary>
    /// A timeline track; a muted track is left out of playback.
    /// </summary>
    public class TrackAsset : PlayableAsset
    {
        /// <summary>
        /// Whether the track is muted.
        /// </summary>
        public bool muted;
    }

    /// <summary>
    /// A track of audio clips.
    /// </summary>
    public class AudioTrack : TrackAsset
    {
    }

    /// <summary>
    /// A track of animation clips.
    /// </summary>
    public class AnimationTrack : TrackAsset
    {
    }
}
