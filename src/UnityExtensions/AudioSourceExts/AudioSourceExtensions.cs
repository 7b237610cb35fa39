using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

namespace AudioGame.UnityExtensions.AudioSourceExts {
    public static class AudioSourceExtensions {
        public class PropertyData {
            public string Key { get; set; } = string.Empty;
            public object Value { get; set; }
        }

        /// <summary>
        /// Weak keys let state vanish with its AudioSource object, so a destroyed source never
        /// keeps its list alive.
        /// </summary>
        private static readonly ConditionalWeakTable<AudioSource, List<PropertyData>> instances = new ConditionalWeakTable<AudioSource, List<PropertyData>>();

        /// <summary>
        /// Pauses an AudioSource and stores state for next frame.
        /// </summary>
        /// <param name="audioSource">AudioSource to Pause</param>
        /// <returns>PropertyData</returns>
        public static PropertyData PauseWithState(this AudioSource audioSource) {
            // Sets the stored flag after pausing, because AudioSource exposes no paused state of
            // its own.
            audioSource.Pause();
            // The returned object is a separate copy; changing it does not change the stored
            // state.
            var prop = new PropertyData();
            prop.Key = "IsPaused";
            prop.Value = true;
            audioSource.SetState("IsPaused", true);

            return prop;
        }

        /// <summary>
        /// Unpauses an AudioSource and turns off paused state for next fram
        /// </summary>
        /// <param name="audioSource"></param>
        /// <returns></returns>
        public static PropertyData UnPauseWithState(this AudioSource audioSource) {
            audioSource.UnPause();
            return audioSource.SetState("IsPaused", false);
        }

        /// <summary>
        /// Returns wheather the AudioSource is paused.
        /// </summary>
        /// <param name="audioSource">AudioSource to check pause on</param>
        /// <returns>bool</returns>
        public static bool IsPaused(this AudioSource audioSource) {
            object status = audioSource.GetState("IsPaused");

            // A source never paused has no entry, so it reads as not paused.
            return status != null && (bool)status;
        }

        /// <summary>
        /// Sets the extended property of the audiosource.
        /// If the property does not exsist, we add it instead.
        /// </summary>
        /// <param name="audioSource">Audiosource to modify</param>
        /// <param name="stateProperty">Property to (add or) modify.</param>
        /// <param name="value">Value to set</param>
        /// <returns>The Newly added or modified object.</returns>
        public static PropertyData SetState(this AudioSource audioSource, string stateProperty, object value) {
            // Creates an empty list on first use, so every source can be written without setup.
            List<PropertyData> data = instances.GetOrCreateValue(audioSource);
            PropertyData state = null;

            if (data.Any(x => x.Key == stateProperty)) {
                // Single throws if a key appears twice; SetState never adds a second entry for an
                // existing key.
                state = data.Single(x => x.Key == stateProperty);
                state.Value = value;
            }
            else {
                state = new PropertyData() { Key = stateProperty, Value = value };
                data.Add(state);
            }

            return state;
        }

        /// <summary>
        /// Gets the state of the AudioSource
        /// </summary>
        /// <param name="audioSource">AudioSource to check state on</param>
        /// <returns>object</returns>
        public static object GetState(this AudioSource audioSource, string stateProperty) {
            var data = instances.GetOrCreateValue(audioSource);

            if (data.Any(x => x.Key == stateProperty)) {
                return data.Single(x => x.Key == stateProperty).Value;
            }

            // Null means the key was never set; a stored null value looks the same.
            return null;
        }
    }
}
