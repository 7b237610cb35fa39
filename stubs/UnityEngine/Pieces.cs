// Stand-in for small outside pieces the game's scripts use: the AOT MonoPInvokeCallback attribute,
// the scene reference field type (SceneReference) and the InterfaceType inspector attribute.
using System;
using UnityEngine;

namespace AOT
{
    /// <summary>
    /// Marks a static method that native code calls back through a delegate of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        /// <summary>Marks a callback of delegate type <paramref name="type"/>.</summary>
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}

/// <summary>
/// A serialized reference to a scene, read by its path.
/// </summary>
[Serializable]
public class SceneReference
{
    [SerializeField]
    private string scenePath = string.Empty;

    /// <summary>The scene's path (set by the host, as the inspector would).</summary>
    public string ScenePath
    {
        get => scenePath;
        set => scenePath = value;
    }
}

/// <summary>
/// Restricts an object field in the inspector to objects implementing an interface.
/// </summary>
public class InterfaceTypeAttribute : PropertyAttribute
{
    /// <summary>The interface the field's object must implement.</summary>
    public Type Type { get; }

    /// <summary>Restricts the field to <paramref name="type"/>.</summary>
    public InterfaceTypeAttribute(Type type)
    {
        Type = type;
    }
}
