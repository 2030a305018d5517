// Stand-in for Unity's serializer defaults: a component or ScriptableObject created in the engine never holds null in a
// serialized array, list, string or [Serializable] class field (they come out empty, as from an empty inspector).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedDefaults
    {
        internal static void Fill(object target, int depth = 0)
        {
            // Stops below depth 6; Unity's serializer goes down to depth 10.
            if (target == null || depth > 6)
            {
                return;
            }
            foreach (FieldInfo f in Cloner.SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || !JsonUtility.UnityContractResolver.IsSerialized(f))
                {
                    continue;
                }
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                {
                    value = "";
                }
                else if (t.IsArray)
                {
                    value = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
                {
                    value = Activator.CreateInstance(t);
                }
                else if (t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.GetCustomAttributes(typeof(SerializableAttribute), false).Length > 0
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    Fill(value, depth + 1);
                }
                if (value != null)
                {
                    f.SetValue(target, value);
                }
            }
        }
    }
}
