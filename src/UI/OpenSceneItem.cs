/*
 * Serializable menu entry that binds a UAP_BaseElement to the scene it opens. The scene is given
 * either as a raw path string or as a SceneReference, together with a UnityEvent to invoke once
 * that scene has loaded. The struct holds only data and has no logic of its own.
 */
using UAP;
using UnityEngine;
using UnityEngine.Events;

namespace AudioGame.UI
{
    /// <summary>
    /// Helper struct that hold and preload scenes on the SceneLoader manager 
    /// </summary>
    [System.Serializable]
    public struct OpenSceneItem
    {
        [Tooltip("UI element to trigger a load scene on interact (label, button...)")]
        public UAP_BaseElement menuItem;
        [Tooltip("The raw scene path. Leave empty if you prefer use \"sceneReference\" parameter")]
        public string scenePath;
        [Tooltip("Scene asset reference to get the path")]
        public SceneReference sceneReference;
        [Tooltip("Events to be triggered after \"sceneReference\" loads")]
        public UnityEvent afterLoadAction;
    }
}
