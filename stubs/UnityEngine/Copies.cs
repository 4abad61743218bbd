// Part of the Unity engine stand-in (not a Unity API): Object.Instantiate. It copies a GameObject tree and
// its components' serialized fields as Unity does (public or [SerializeField], of serializable types;
// [Serializable] classes, arrays and lists deep-copied); references into the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static class Copies
    {
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            Engine.buildDepth++;
            try
            {
                var map = new Dictionary<Object, Object>();
                Object result;
                if (original is GameObject || original is Component)
                {
                    var source = original as GameObject ?? ((Component)original).gameObject;
                    var root = CopyTree(source, map);
                    root.name = source.name + "(Clone)";
                    var t = root.transform;
                    if (parent != null) t.SetParent(parent, worldPositionStays);
                    if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
                    result = map[original];
                }
                else
                {
                    result = (Object)Activator.CreateInstance(original.GetType(), true);
                    map[original] = result;
                    CopyFields(original, result, map);
                    result.name = original.name + "(Clone)";
                    if (result is ScriptableObject so) Engine.Created(so);
                }
                return result;
            }
            finally { Engine.EndBuild(); }
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copies = new List<(Component, Component)>();
            var root = CopyObjects(source, null, map, copies);
            foreach (var (from, to) in copies) CopyFields(from, to, map);
            return root;
        }

        static GameObject CopyObjects(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> copies)
        {
            var go = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
            go.tag = source.tag;
            go.layer = source.layer;
            go.activeSelfValue = source.activeSelf;
            map[source] = go;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in source.components)
            {
                var copy = c is Transform ? go.transform : go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                map[c] = copy;
                copies.Add((c, copy));
            }
            foreach (var (_, copy) in copies) if (copy.gameObject == go && !(copy is Transform)) Engine.Added(copy);
            foreach (var child in source.transform.children) CopyObjects(child.gameObject, go.transform, map, copies);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType);

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field stays null here; Unity's serializer has no null for custom
                // serializable classes and gives the copy a new default instance instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), type.GetElementType(), map, depth), i);
                    return array;
                case IList list when type.IsGenericType:
                    var copy = (IList)Activator.CreateInstance(type);
                    foreach (var item in list) copy.Add(Copy(item, type.GetGenericArguments()[0], map, depth));
                    return copy;
            }
            if (type.IsPrimitive || type.IsEnum || depth >= 10) return value;
            var deep = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, deep, map, depth + 1);
            return deep;
        }
    }
}
