// Stand-in for the UnityPatterns persistent singleton (UnityPatterns.Singleton): a singleton kept
// across scene loads; a later copy gives way to the first one as the type's settings say.
using System.Reflection;
using UnityEngine;
using UnityPatterns.Singleton.Attributes;

namespace UnityPatterns.Singleton
{
    /// <summary>
    /// What is destroyed when a second copy of a persistent singleton wakes.
    /// </summary>
    public enum PersistentDestroyOrder
    {
        /// <summary>Only the newcomer component is destroyed.</summary>
        None,
        /// <summary>The newcomer's whole GameObject is destroyed.</summary>
        FromBeginning
    }

    /// <summary>
    /// A singleton that survives scene loads. The first live instance stays; a later copy is destroyed.
    /// </summary>
    public abstract class SingletonPersistent<T> : Singleton<T> where T : SingletonPersistent<T>
    {
        /// <summary>
        /// Registers this instance and keeps it across scene loads, or gives way to a live first one.
        /// </summary>
        protected override void Awake()
        {
            T first = _instance;
            if (first == null || first == this)
            {
                base.Awake();
                DontDestroyOnLoad(gameObject);
                return;
            }

            SingletonSettingsAttribute settings = GetType().GetCustomAttribute<SingletonSettingsAttribute>(true);
            if (settings != null && settings.CopyFieldsValues)
            {
                CopySerializedFields(first);
            }

            if (settings != null && settings.DestroyGameObject == PersistentDestroyOrder.FromBeginning)
            {
                Destroy(gameObject);
            }
            else
            {
                Destroy(this);
            }
        }

        /// <summary>
        /// Copies this component's serialized fields (public or [SerializeField]) into <paramref name="target"/>.
        /// </summary>
        private void CopySerializedFields(T target)
        {
            foreach (FieldInfo field in Engine.SerializedFields(GetType()))
            {
                field.SetValue(target, field.GetValue(this));
            }
        }
    }
}
