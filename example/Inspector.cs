/*
 * Reads and writes an object's fields by name through reflection, public or private, instance or
 * static, so code can fill in the fields a prefab would hold. Set returns its target with its own
 * type, so calls chain.
 */
using System;
using System.Reflection;

namespace Example {

    // What the inspector does in the editor: sets a script's or an asset's serialized field.
    public static class Inspector {
        public static T Set<T>(this T target, string field, object value) where T : class {
            Field(target.GetType(), field).SetValue(target, value);
            return target;
        }

        public static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

        /// <summary>
        /// Walks from the runtime type up through each base type, since a base class's private
        /// field is found only on the type that declares it. The most derived match wins, and no
        /// match throws MissingFieldException.
        /// </summary>
        static FieldInfo Field(Type type, string name) {
            for (var t = type; t != null; t = t.BaseType) {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.Name, name);
        }
    }
}
