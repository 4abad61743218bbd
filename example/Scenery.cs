// What a scene or prefab file holds, written in code: objects, components with their serialized fields set by
// name (private [SerializeField] ones too), UI widgets wired to their handlers, and Unity's defaults for what
// the inspector leaves empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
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
        internal static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            var c = go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        internal static Component Add(GameObject go, Type type, params (string field, object value)[] fields)
        {
            var c = go.AddComponent(type);
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        internal static void Set(object target, string name, object value)
        {
            var f = Field(target.GetType(), name) ?? throw new ArgumentException(target.GetType().Name + " has no field " + name);
            f.SetValue(target, Convert(value, f.FieldType));
        }

        static FieldInfo Field(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        // Numbers as the field's type, object lists as its array or List<> type.
        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type);
            if (value is IEnumerable items && !(value is string))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in items) list.Add(Convert(item, element));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return value;
        }

        // Unity's deserialized defaults for every serialized field the builder left null: "" for strings,
        // empty arrays and lists, new [Serializable] objects and curves.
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

        // ---- UI ----

        internal static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        internal static Text Label(string name, Transform parent, string text = "") => Label<Text>(name, parent, text);

        internal static T Label<T>(string name, Transform parent, string text = "") where T : Text
        {
            var label = Ui(name, parent).AddComponent<T>();
            label.text = text;
            return label;
        }

        internal static Image Picture(string name, Transform parent, string sprite = null)
        {
            var image = Ui(name, parent).AddComponent<Image>();
            if (sprite != null) image.sprite = Placeholders.Sprite(sprite);
            return image;
        }

        internal static Button Press(string name, Transform parent, UnityAction onClick, bool active = true)
        {
            var go = Ui(name, parent, active);
            var image = go.AddComponent<Image>();
            image.sprite = Placeholders.Sprite(name);
            var button = go.AddComponent<Button>();
            button.targetGraphic = image;
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
