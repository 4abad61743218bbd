// Stand-in for the Unity engine's UnityEngine.GameObject: a named, tagged, layered node that holds
// components, with activation (OnEnable/OnDisable), component queries and messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Only Cube exists here, with Unity's value 3; Unity's PrimitiveType also has Sphere, Capsule,
    /// Cylinder, Plane and Quad.
    /// </summary>
    public enum PrimitiveType { Cube = 3 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, isAsset, dontDestroy;
        internal int scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isAsset = Engine.assetDepth > 0;
            scene = Engine.activeScene.handle;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            if (!isAsset) Engine.gameObjects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>
        /// Unity's CreatePrimitive also adds a MeshFilter with the primitive's mesh; this stub adds
        /// only a MeshRenderer and a BoxCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshRenderer>();
            go.AddComponent<BoxCollider>();
            return go;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here; Unity throws when a tag not defined in the project is
        /// set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool before = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivationChanged(this, before);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (!isAsset) Engine.components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.BecomeRect();
                return transform;
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1 })
                    if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
            var c = Attach((Component)Activator.CreateInstance(type, true));
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Walk(transform, includeInactive, t => found.AddRange(t.gameObject.GetComponents<T>()));
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T c && c != null) return c;
            return default;
        }

        static void Walk(Transform t, bool includeInactive, Action<Transform> visit)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            visit(t);
            foreach (var child in t.children.ToArray()) Walk(child, includeInactive, visit);
        }

        // Calls the method of that name on every MonoBehaviour of this object (any access level), with
        // the argument if the method takes one; an inactive object gets no message.
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored here; in Unity, RequireReceiver logs an error when
            // no method of that name takes the message.
            if (!activeInHierarchy) return;
            foreach (var c in components.OfType<MonoBehaviour>().ToArray())
                Messages.Send(c, methodName, value);
        }

        // SendMessage on this object and on every active object below it.
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, value);
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) child.gameObject.BroadcastMessage(methodName, value);
        }
    }
}
