using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AudioGame.UnityExtensions {
    public static class GameObjectExtensions {
        /// <summary>
        /// Use this to find all instances of utility objects (prefabs)
        /// </summary>
        /// <remarks>
        /// This is VERY concise however, use extra caution with this method.
        /// It's cost to runtime can be significant.
        /// ALSO!
        ///
        /// This requires you to null your references in OnDestroy(), otherwise you'll hold onto null pointers
        ///
        /// </remarks>
        /// <param name="prefab">Use this to join the prefabs but ignore the unusual call() syntax</param>
        /// <returns></returns>
        public static List<GameObject> FindAllPrefabInstances(this Object prefab) {
            // Includes inactive objects, so disabled copies placed in the scene are still found;
            // this scans every GameObject loaded.
            return Object.FindObjectsOfType<GameObject>(true)
                .Where((gameObj) => {
                    // A child of a placed copy whose name starts with the prefab name also
                    // matches, so the list may hold more than the roots.
                    return IsPrefabInstance(prefab, gameObj);
                })
                .ToList();
        }
        /// <summary>
        /// Use this if you only need to find one instance of it
        /// </summary>
        /// <remarks>
        /// This is VERY concise however, use extra caution with this method!
        /// It's cost to runtime can be significant.
        /// ALSO!
        ///
        /// This requires you to null your references in OnDestroy(), otherwise you'll hold onto null pointers
        /// </remarks>
        /// <param name="prefab">Use this to join the prefabs but ignore the unusual call() syntax</param>
        /// <returns></returns>
        public static GameObject FindPrefabInstance(this Object prefab) {
            // Returns null when nothing matches; which match comes first follows the order Unity
            // returns, which is not fixed.
            return Object.FindObjectsOfType<GameObject>(true)
                .FirstOrDefault((gameObj) => {
                    return IsPrefabInstance(prefab, gameObj);
                });
        }
        /// <summary>
        /// Use this to test the given instance of a GameObject compared to a UnityEngine.Object.
        /// </summary>
        /// <remarks>
        /// We can use this to find prefabs that are instantiated in a scene
        /// </remarks>
        /// <param name="prefab">Use this to join the prefabs but ignore the unusual call() syntax</param>
        /// <returns>Whether the gameObject is is the same as a utility prefab</returns>
        public static bool IsPrefabInstance(this Object prefab, GameObject gameObj) {
            // Only objects in a playing world count; in edit mode this always returns false.
            if (Application.IsPlaying(gameObj)) {
                // Objects with no scene name, such as assets or objects not yet placed in a scene,
                // are rejected here.
                if (string.IsNullOrEmpty(gameObj.scene.name) == false) {
                    if (gameObj.hideFlags.HasFlag(HideFlags.HideInHierarchy) == false) {
                        if (gameObj.scene.IsValid()) {
                            // Matches by name prefix, so "Door" also matches "Door (1)" and
                            // "DoorFrame"; the equality test is covered by StartsWith.
                            return gameObj.name == prefab.name || gameObj.name.StartsWith(prefab.name);
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the gameobject is a prefab
        /// </summary>
        /// <remarks>
        /// This is useful for catching edge cases or betting,debugging errors where an object is instantiated but not added to a scene.
        /// </remarks>
        /// <param name="prefabOrGameObject"></param>
        /// <returns>Whether the gameObject is an asset/prefab or not.</returns>
        public static bool IsPrefab(this GameObject prefabOrGameObject) {
            // Starts false so that anything failing the checks below, including every object
            // outside play mode, is reported as a prefab.
            bool isActiveGameObject = false; // Default to a false positive
            if (Application.IsPlaying(prefabOrGameObject)) {
                var nameCondition = string.IsNullOrEmpty(prefabOrGameObject.scene.name) == false;
                var hideFlagCondition = prefabOrGameObject.hideFlags.HasFlag(HideFlags.HideInHierarchy) == false;
                var sceneCondition = prefabOrGameObject.scene.IsValid();
                // Same three conditions as IsPrefabInstance, minus the name comparison.
                isActiveGameObject = nameCondition && hideFlagCondition && sceneCondition;
            }

            // Invert because it's a GameObject that's active in the scene - Unity
            return !isActiveGameObject;
        }

        /// <summary>
        /// Just an Extension Method to add or get components from Game Objects
        /// </summary>
        /// <remarks>
        /// This uses the Generics Method syntax to allow type casting.
        /// </remarks>
        /// <param name="obj">The GameObject to add a component to or get a component from</param>
        /// <returns></returns>
        public static T GetOrAddComponent<T>(this GameObject obj) where T : Component {
            T comp;

            // Reuses an existing component so calling this twice never adds a duplicate.
            if (obj.TryGetComponent<T>(out comp) == false) {
                comp = obj.AddComponent<T>();
            }

            return comp;
        }

        public static Component GetOrAddComponent(this GameObject obj, System.Type type) {
            Component comp;

            if (obj.TryGetComponent(type, out comp) == false) {
                comp = obj.AddComponent(type);
            }

            return comp;
        }

        public static T GetOrAddComponent<T>(this Component sourceComponent) where T : Component {
            T comp;

            if (sourceComponent.TryGetComponent<T>(out comp) == false) {
                // TryGetComponent on a component searches its GameObject, so the add targets that
                // same object.
                comp = sourceComponent.gameObject.AddComponent<T>();
            }

            return comp;
        }

        public static Component GetOrAddComponent(this Component sourceComponent, System.Type type) {
            Component comp;

            if (sourceComponent.TryGetComponent(type, out comp) == false) {
                comp = sourceComponent.gameObject.AddComponent(type);
            }

            return comp;
        }

        public static T GetOrAddComponentInChildren<T>(this Component sourceComponent, bool includeInactive = true) where T : Component {
            T comp;

            // Includes the source object itself, since GetComponentInChildren checks the object
            // before its children.
            comp = sourceComponent.GetComponentInChildren<T>(includeInactive);

            // When nothing is found, the component goes on the first child, not the source; with
            // no children the result stays null.
            if (comp == null) {
                // Only the first direct child is used; deeper descendants are never given the
                // component.
                Transform firstChild = sourceComponent.transform.childCount > 0 ? sourceComponent.transform.GetChild(0) : null;
                if (firstChild != null)
                    comp = firstChild.gameObject.AddComponent<T>();
            }

            return comp;
        }

        public static Component GetOrAddComponentInChildren(this Component sourceComponent, System.Type type, bool includeInactive = true) {
            Component comp;

            comp = sourceComponent.GetComponentInChildren(type, includeInactive);

            if (comp == null) {
                Transform firstChild = sourceComponent.transform.childCount > 0 ? sourceComponent.transform.GetChild(0) : null;
                if (firstChild != null)
                    comp = firstChild.gameObject.AddComponent(type);
            }

            return comp;
        }
    }
}
