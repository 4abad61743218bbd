// What the battle's scenes and prefabs add to Builder: world objects (no RectTransform), components added with
// their serialized fields, and Unity's defaults for what the inspector leaves empty.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    internal static class Scenery
    {
        internal static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        internal static GameObject Obj(string name, Transform parent, Vector3 position)
        {
            var go = Obj(name, parent);
            go.transform.localPosition = position;
            return go;
        }

        // Adds the component and sets its fields, as the inspector does: ("name", value) pairs.
        internal static T Add<T>(GameObject go, params (string Name, object Value)[] fields) where T : Component =>
            Builder.Set(go.AddComponent<T>(), fields);

        internal static T Label<T>(string name, Transform parent) where T : Text => Builder.Add<T>(name, parent);

        // Unity's deserialized defaults for every serialized field the builder left null: "" for strings,
        // empty arrays and lists, new [Serializable] objects.
        internal static void Defaults(GameObject root)
        {
            foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) Defaults(c, 0);
        }

        static void Defaults(object target, int depth)
        {
            for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    var type = f.FieldType;
                    var value = f.GetValue(target);
                    if (value == null)
                    {
                        if (type == typeof(string)) value = "";
                        else if (type.IsArray && type.GetArrayRank() == 1) value = Array.CreateInstance(type.GetElementType(), 0);
                        else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(type);
                        else if (Plain(type)) value = Activator.CreateInstance(type, true);
                        else continue;
                        f.SetValue(target, value);
                    }
                    if (depth < 5 && Plain(type)) Defaults(value, depth + 1);
                }
        }

        static bool Plain(Type t) => t.IsClass && t.IsSerializable && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericType && t != typeof(string)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
    }
}
