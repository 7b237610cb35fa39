using System;
using UnityEngine;

namespace AudioGame.UnityExtensions {
    /// <summary>
    /// Scriptable Object extension that offers general purpose cloning of it.
    /// </summary>
    public static class ScriptableObjectExtension {
        /// <summary>
        /// Clone a ScriptableObject
        /// </summary>
        /// <typeparam name="T">ScriptableObject type</typeparam>
        /// <param name="scriptableObject">ScriptableObject instance</param>
        /// <returns>A new cloned instance of the given scriptableObject</returns>
        public static T Clone<T>(this T scriptableObject) where T : ScriptableObject {
            // A null input yields a fresh default instance rather than null, so callers always get
            // an object back but lose the data.
            if (scriptableObject == null) {
                Debug.LogError($"ScriptableObject was null. Returning default '{typeof(T)}' object.");
                return ScriptableObject.CreateInstance<T>();
            }

            // Instantiate copies serialized fields; the copy is a separate asset instance, so
            // edits to it never change the source.
            T instance = UnityEngine.Object.Instantiate(scriptableObject);
            // Instantiate appends "(Clone)" to the name; restoring it keeps name-based lookups
            // working.
            instance.name = scriptableObject.name; // remove (Clone) from name

            return instance;
        }
    }
}
