// Stand-in for the UnityPatterns component factory (UnityPatterns.Factory): finds the live object of
// a type (a scene component or a loaded ScriptableObject), creating one only when asked.
using System;
using UnityEngine;

namespace UnityPatterns.Factory
{
    /// <summary>
    /// Looks up live objects by type or interface.
    /// </summary>
    public static class FactoryComponent
    {
        /// <summary>
        /// The first live object that is a <typeparamref name="T"/>; when none exists and
        /// <paramref name="createIfMissing"/> is set, a new one for a concrete component or ScriptableObject type.
        /// </summary>
        public static T Get<T>(bool createIfMissing) where T : class
        {
            foreach (UnityEngine.Object candidate in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.Object), true))
            {
                if (candidate is T found)
                {
                    return found;
                }
            }

            Type type = typeof(T);
            if (!createIfMissing || type.IsAbstract || type.IsInterface)
            {
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type) as T;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(type.Name).AddComponent(type) as T;
            }
            return null;
        }
    }
}
