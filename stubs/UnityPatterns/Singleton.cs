// Stand-in for the UnityPatterns singleton components (UnityPatterns.Singleton): one live instance
// per type, found in the loaded scenes when none registered itself yet.
using UnityEngine;

namespace UnityPatterns.Singleton
{
    /// <summary>
    /// A component with one live instance per type.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        /// <summary>
        /// The registered instance; a destroyed one compares equal to null.
        /// </summary>
        protected static T _instance;

        /// <summary>
        /// The live instance, searched for in the loaded scenes when none is registered.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Registers this component as the live instance.
        /// </summary>
        protected virtual void Awake()
        {
            _instance = (T)this;
        }
    }
}
