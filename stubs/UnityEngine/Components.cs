// Stand-in for Unity's script attributes and the few built-in components the game touches: Camera,
// Animator, Rigidbody, Collider, ControllerColliderHit and Texture2D.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Serializes a non-public field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Serializes a field by reference, keeping its runtime type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute
    {
    }

    /// <summary>
    /// Base of attributes that change how the inspector draws a field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    /// <summary>
    /// A heading above fields in the inspector.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>
    /// A field's hint in the inspector.
    /// </summary>
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    /// <summary>
    /// A slider range for a number in the inspector.
    /// </summary>
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    /// <summary>
    /// Hides a field in the inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    /// <summary>
    /// Lists an asset type in the editor's Create menu.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }

        public string menuName { get; set; }
    }

    /// <summary>
    /// Components that AddComponent adds first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type type)
        {
            types = new[] { type };
        }
    }

    /// <summary>
    /// One of this component per GameObject (an editor rule).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    /// <summary>
    /// Runs the script in the editor as well (an editor rule).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteAlways : Attribute
    {
    }

    /// <summary>
    /// Runs the script in edit mode as well (an editor rule).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    /// <summary>
    /// When a [RuntimeInitializeOnLoadMethod] method runs.
    /// </summary>
    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad,
        BeforeSceneLoad,
    }

    /// <summary>
    /// A static method the player runs at start-up (see Host.RunInitializeOnLoadMethods).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; }
    }

    /// <summary>
    /// A camera; the main one is the active camera tagged "MainCamera".
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled && camera.CompareTag("MainCamera"));
    }

    /// <summary>
    /// An animation controller asset.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Plays animations of its controller.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
    }

    /// <summary>
    /// A physics body.
    /// </summary>
    public class Rigidbody : Component
    {
        public float mass = 1;

        public bool isKinematic;

        public Vector3 velocity;

        /// <summary>
        /// An impulse changes the velocity by force / mass, a velocity change by the force itself.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float perFrame = mode == ForceMode.Force || mode == ForceMode.Acceleration ? Time.deltaTime : 1;
            float perMass = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1 / mass : 1;
            velocity = velocity + force * (perFrame * perMass);
        }
    }

    /// <summary>
    /// A physics shape.
    /// </summary>
    public class Collider : Component
    {
        /// <summary>
        /// The body this collider moves with.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
    }

    /// <summary>
    /// What a character controller hit while moving.
    /// </summary>
    public class ControllerColliderHit
    {
        public Collider collider { get; set; }

        public Vector3 moveDirection { get; set; }
    }

    /// <summary>
    /// An image asset.
    /// </summary>
    public class Texture2D : Object
    {
    }
}
