/*
 * Reflection helpers return the first public instance property, or the first instance field of any
 * visibility, whose type is GameObject or a MonoBehaviour subclass, and null when none match.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace AudioGame.UnityExtensions {
    public static class TypeExtensions {
        public static PropertyInfo GetGameObjectProperty(this System.Type type) {
            // Use this to spot MonoBehaviours in classes
            var props = type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            if (props.Length > 0) {
                // Reflection does not guarantee member order, so with several matches any of them
                // may come back.
                return props.FirstOrDefault(prop => prop.PropertyType.IsGameObjectOrBehaviour());
            }

            return null;
        }

        public static FieldInfo GetGameObjectField(this System.Type type) {
            var fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            if (fields.Length > 0) {
                return fields.FirstOrDefault(field => field.FieldType.IsGameObjectOrBehaviour());
            }

            return null;
        }

        public static bool IsGameObjectOrBehaviour(this System.Type propOrFieldType) {
            // Other components such as Transform do not count.
            return typeof(MonoBehaviour).IsAssignableFrom(propOrFieldType) || propOrFieldType == typeof(GameObject);
        }
    }
}
