// The host side of the Unity engine stand-in (not a Unity API): what Unity's player does around the game's
// scripts. The host (example/ and tests) registers scenes and assets, builds objects, sets the input and
// drives the frame loop; the scripts only see the UnityEngine namespaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    public enum PointerEvent { Down, Up, Click, Drag }

    public static class Engine
    {
        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal float due;
            internal readonly float rate;
            internal Invocation(MonoBehaviour owner, string method, float due, float rate) { this.owner = owner; this.method = method; this.due = due; this.rate = rate; }
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<Object> pending = new List<Object>();
        static readonly List<(int index, string name, Action build)> scenes = new List<(int, string, Action)>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static (int index, string name, Action build, AsyncOperation op)? sceneToLoad;
        internal static int buildDepth, assetDepth, sceneHandles;
        internal static Scene activeScene = new Scene(++sceneHandles, "", -1);

        // Errors and exceptions logged since Reset (Debug.LogError, Debug.LogException, exceptions in messages).
        public static readonly List<string> Errors = new List<string>();

        // Application.version, as the player settings would give it.
        public static string Version { get; set; } = "1.0";

        // The WWW requests sent and not answered yet.
        public static int RequestsInFlight => WWW.inFlight;

        // Set by Application.Quit; Run stops when it is set.
        public static bool QuitRequested { get; internal set; }

        // Destroys every object without messages and clears scenes, assets, PlayerPrefs' cache, time and input.
        public static void Reset()
        {
            foreach (var go in gameObjects) go.destroyed = true;
            foreach (var c in components) c.destroyed = true;
            gameObjects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); pending.Clear();
            scenes.Clear(); assets.Clear(); sceneToLoad = null; Errors.Clear();
            buildDepth = assetDepth = 0;
            activeScene = new Scene(++sceneHandles, "", -1);
            Time.time = Time.realtimeSinceStartup = 0f;
            Time.frameCount = 0; Time.timeScale = 1f; Time.deltaTime = Time.unscaledDeltaTime = 0.02f;
            Input.Clear();
            UnityEngine.Random.InitState(0);
            PlayerPrefs.cache = null;
            Version = "1.0";
            QuitRequested = quitSent = pressOnUi = false;
            mouseOver = mousePressed = null;
            EventSystem.current = null;
        }

        // SceneManager.LoadScene(Async) by this index or name runs build, as a scene load would.
        public static void RegisterScene(int buildIndex, string name, Action build) => scenes.Add((buildIndex, name, build));

        // Resources.Load(path) returns this asset (a prefab GameObject built inside AssetScope, a TextAsset, a ScriptableObject...).
        public static void RegisterAsset(string path, Object asset) => assets[path] = asset;

        internal static Object Asset(string path) => assets.TryGetValue(path, out var a) ? a : null;

        // Objects created until the scope is disposed are assets (prefabs): they get no messages and belong
        // to no scene; ScriptableObjects created in it get Awake when it ends.
        public static IDisposable AssetScope()
        {
            assetDepth++;
            buildDepth++;
            return new Scope(() => { assetDepth--; EndBuild(); });
        }

        // Runs build, then Awake and OnEnable of what it created, as a scene load does once every field is set.
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally { EndBuild(); }
        }

        internal static void EndBuild()
        {
            if (--buildDepth > 0) return;
            var woken = pending.ToArray();
            pending.Clear();
            foreach (var o in woken)
                if (o is Component c) Wake(c);
                else if (o is ScriptableObject so) Created(so);
        }

        sealed class Scope : IDisposable
        {
            Action end;
            public Scope(Action end) { this.end = end; }
            public void Dispose() { end?.Invoke(); end = null; }
        }

        // One frame: time, input, a pending scene load, Start, Update, Invokes, coroutines, LateUpdate,
        // end-of-frame coroutines, then the destroys that are due.
        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;
            Input.NextFrame();
            if (Input.GetMouseButtonDown(0) && !pressOnUi && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(null);
            pressOnUi = false;
            MouseMessages();
            LoadScene();
            foreach (var b in Behaviours())
                if (!b.started && b.awoken && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Messages.Call(b, "Start", null, false) is IEnumerator routine) b.StartCoroutine(routine);
                }
            foreach (var b in Behaviours())
                if (b.started && b.isActiveAndEnabled) Messages.Call(b, "Update", null, false);
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i)) continue;
                if (i.rate < 0f) invokes.Remove(i);
                else i.due += Math.Max(i.rate, 1e-4f);
                if (i.owner) Messages.Call(i.owner, i.method, null, true);
            }
            foreach (var co in coroutines.ToArray()) if (co.Ready(false)) co.Step();
            foreach (var b in Behaviours())
                if (b.started && b.isActiveAndEnabled) Messages.Call(b, "LateUpdate", null, false);
            foreach (var co in coroutines.ToArray()) if (co.Ready(true)) co.Step();
            foreach (var d in destroyQueue.ToArray())
                if (d.due <= Time.time) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            if (QuitRequested && !quitSent)
            {
                quitSent = true;
                foreach (var b in Behaviours()) Messages.Call(b, "OnApplicationQuit", null, false);
            }
        }

        static bool quitSent, pressOnUi;

        // Runs frames of dt game seconds for the given time, or until Application.Quit.
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (float t = 0f; t < seconds - 1e-5f && !QuitRequested; t += dt) Frame(dt);
        }

        static GameObject mouseOver, mousePressed;

        // OnMouseOver/OnMouseExit/OnMouseUp to the object whose collider is under the mouse, as Unity sends them.
        static void MouseMessages()
        {
            var camera = Camera.main;
            GameObject over = null;
            if (camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit)) over = hit.collider.gameObject;
            if (mouseOver && mouseOver != over) mouseOver.SendMessage("OnMouseExit");
            mouseOver = over;
            if (over) over.SendMessage("OnMouseOver");
            if (Input.GetMouseButtonDown(0)) mousePressed = over;
            if (Input.GetMouseButtonUp(0) && mousePressed) { mousePressed.SendMessage("OnMouseUp"); mousePressed = null; }
        }

        static MonoBehaviour[] Behaviours() => components.OfType<MonoBehaviour>().ToArray();

        // Input for the next frames, as the device would report it.
        public static void SetMouse(Vector3 position, bool leftButtonHeld) { Input.hostMouse = position; Input.hostHeld = leftButtonHeld; }
        public static void SetTouches(params Touch[] touches) => Input.hostTouches = touches;
        public static void SetKey(KeyCode key, bool held) { if (held) Input.hostKeys.Add(key); else Input.hostKeys.Remove(key); }

        // Presses and releases the pointer on a UI object, as a tap would: down, up, click.
        public static void Click(GameObject target)
        {
            Pointer(target, PointerEvent.Down);
            Pointer(target, PointerEvent.Up);
            Pointer(target, PointerEvent.Click);
        }

        // Raises one pointer event on the first object from target upwards with an enabled handler for it,
        // as the EventSystem does; false if none took it. As Unity's raycaster, it skips a target whose own
        // Graphic has raycastTarget off.
        public static bool Pointer(GameObject target, PointerEvent kind, Vector2 position = default)
        {
            if (!target || !target.activeInHierarchy || target.GetComponent<UnityEngine.UI.Graphic>() is { raycastTarget: false }) return false;
            var data = new PointerEventData(EventSystem.current) { position = position };
            if (kind == PointerEvent.Down && EventSystem.current != null)
            {
                // A press selects the interactable Selectable it lands on, or nothing.
                var selectable = target.GetComponentInParent<UnityEngine.UI.Selectable>();
                EventSystem.current.SetSelectedGameObject(selectable != null && selectable.IsActive() ? selectable.gameObject : null);
                pressOnUi = true;
            }
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.GetComponents<MonoBehaviour>().Where(h => h.isActiveAndEnabled && Handles(h, kind)).ToArray();
                foreach (var h in handlers)
                {
                    try { Raise(h, kind, data); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                if (handlers.Length > 0) return true;
            }
            return false;
        }

        static bool Handles(MonoBehaviour h, PointerEvent kind) =>
            kind == PointerEvent.Down ? h is IPointerDownHandler : kind == PointerEvent.Up ? h is IPointerUpHandler
            : kind == PointerEvent.Click ? h is IPointerClickHandler : h is IDragHandler;

        static void Raise(MonoBehaviour h, PointerEvent kind, PointerEventData data)
        {
            switch (kind)
            {
                case PointerEvent.Down: ((IPointerDownHandler)h).OnPointerDown(data); break;
                case PointerEvent.Up: ((IPointerUpHandler)h).OnPointerUp(data); break;
                case PointerEvent.Click: ((IPointerClickHandler)h).OnPointerClick(data); break;
                default: ((IDragHandler)h).OnDrag(data); break;
            }
        }

        // ---- the object model's lifecycle ----

        internal static void Added(Component c) => Wake(c);

        // Awake (once) and OnEnable of a component whose object is active, now or when the build ends.
        static void Wake(Component c)
        {
            if (c.destroyed || c.go == null || c.go.isAsset || !c.go.activeInHierarchy) return;
            if (buildDepth > 0) { pending.Add(c); return; }
            if (!c.awoken) { c.awoken = true; Messages.Call(c, "Awake", null, false); }
            if (!c.enabledNotified && (!(c is Behaviour b) || b.enabled) && c.go.activeInHierarchy && !c.destroyed)
            {
                c.enabledNotified = true;
                Messages.Call(c, "OnEnable", null, false);
            }
        }

        static void Sleep(Component c)
        {
            if (!c.enabledNotified) return;
            c.enabledNotified = false;
            Messages.Call(c, "OnDisable", null, false);
        }

        internal static void Created(ScriptableObject so)
        {
            if (buildDepth > 0) { pending.Add(so); return; }
            so.awoken = true;
            Messages.Call(so, "Awake", null, false);
            Messages.Call(so, "OnEnable", null, false);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null) return;
            if (b.enabled) Wake(b);
            else Sleep(b);
        }

        internal static void ActivationChanged(GameObject go, bool before)
        {
            if (before == go.activeInHierarchy || go.isAsset) return;
            Walk(go, before ? (Action<Component>)Sleep : Wake);
            if (before) foreach (var co in coroutines.ToArray()) if (!co.owner.gameObject.activeInHierarchy) co.Stop();
        }

        static void Walk(GameObject go, Action<Component> visit)
        {
            foreach (var c in go.components.ToArray()) visit(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Walk(child.gameObject, visit);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Walk(go, Sleep);
                Remove(go);
                go.transform.parentValue?.children.Remove(go.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                Sleep(c);
                if (c.awoken) Messages.Call(c, "OnDestroy", null, false);
                c.go.components.Remove(c);
                Remove(c);
            }
            else if (o is ScriptableObject so)
            {
                if (so.awoken) { Messages.Call(so, "OnDisable", null, false); Messages.Call(so, "OnDestroy", null, false); }
                so.destroyed = true;
            }
            else if (!(o is Component)) o.destroyed = true;
        }

        static void Remove(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) Remove(child.gameObject);
            foreach (var c in go.components.ToArray())
                if (c.awoken) Messages.Call(c, "OnDestroy", null, false);
            foreach (var c in go.components) Remove(c);
            gameObjects.Remove(go);
            go.destroyed = true;
        }

        static void Remove(Component c)
        {
            components.Remove(c);
            c.destroyed = true;
            invokes.RemoveAll(i => i.owner == c);
            foreach (var co in coroutines.ToArray()) if (co.owner == c) co.Stop();
        }

        // ---- scenes ----

        internal static AsyncOperation RequestScene(int index, string name)
        {
            var scene = scenes.FirstOrDefault(s => name == null ? s.index == index : s.name == name);
            if (scene.build == null)
            {
                Debug.LogError($"Scene '{name ?? index.ToString()}' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            sceneToLoad = (scene.index, scene.name, scene.build, op);
            return op;
        }

        // A requested scene loads at the start of the next frame: the old scene's objects (all but those
        // marked DontDestroyOnLoad) are destroyed, the builder runs, then sceneLoaded is raised.
        static void LoadScene()
        {
            if (sceneToLoad == null) return;
            var (index, name, build, op) = sceneToLoad.Value;
            sceneToLoad = null;
            var old = activeScene;
            foreach (var go in gameObjects.ToArray())
                if (go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            SceneManager.RaiseUnloaded(old);
            activeScene = new Scene(++sceneHandles, name, index);
            Build(build);
            op.Complete();
            SceneManager.RaiseLoaded(activeScene);
        }

        internal static GameObject[] Roots(int scene) =>
            gameObjects.Where(g => g.transform.parent == null && g.scene == scene && !g.dontDestroy).ToArray();
    }
}
