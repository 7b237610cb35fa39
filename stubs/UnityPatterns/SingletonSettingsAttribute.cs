// Stand-in for the UnityPatterns singleton settings attribute (UnityPatterns.Singleton.Attributes).
using System;

namespace UnityPatterns.Singleton.Attributes
{
    /// <summary>
    /// How a persistent singleton treats a second copy of itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class SingletonSettingsAttribute : Attribute
    {
        /// <summary>
        /// Copy the newcomer's serialized field values into the first instance.
        /// </summary>
        public bool CopyFieldsValues { get; set; }

        /// <summary>
        /// FromBeginning destroys the newcomer's GameObject; otherwise only the newcomer component goes.
        /// </summary>
        public PersistentDestroyOrder DestroyGameObject { get; set; }
    }
}
