// The example does Unity's part and no more: it registers the scenes (built in code) and the assets,
// runs the frame loop at a fixed step, paced to real time, and reads typed commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Drives the example from standard input. Main fixes the culture, fills Commands, registers
    /// the scenes and loads the first one, then runs fixed-step frames until the engine asks to
    /// quit or input ends. A background thread queues input lines. The loop takes at most one line
    /// per frame, and only once game time has reached waitUntil. Execute dispatches each line
    /// through Commands, whose handlers find active objects by path and drive them through Engine,
    /// reflection or printing. Show and Seen walk the active hierarchies and print what each object
    /// shows.
    /// </summary>
    internal static class Program
    {
        // The frame step in game seconds; EXAMPLE_SPEED runs the loop faster than real time (1 = real time).
        const float Step = 1f / 30f;

        // Commands by name: usage and what it does with its arguments.
        internal static readonly Dictionary<string, (string Usage, Action<string[]> Run)> Commands = new Dictionary<string, (string, Action<string[]>)>();

        /// <summary>
        /// Game time before which no further command line is taken; it starts at 0, so the first
        /// lines run at once, and the wait command moves it forward.
        /// </summary>
        static float waitUntil;

        static int Main(string[] args)
        {
            // Setting both covers threads made later, such as the reader below, and the main
            // thread, which already exists; Seen's fill amounts then print with a dot.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // An unset, unparsable, zero or negative value falls back to 1; EXAMPLE_SPEED=4 lets
            // four game seconds pass per real second.
            var speed = float.TryParse(Environment.GetEnvironmentVariable("EXAMPLE_SPEED"), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s > 0 ? s : 1f;

            AddCommands();
            Scenes.Register();
            // --scene N starts at that build index, as Unity's editor plays an open scene; the menu is 0.
            var first = Array.IndexOf(args, "--scene");
            // With `--scene 2` build index 2 loads first; without the flag, index 0 loads.
            SceneManager.LoadScene(first >= 0 ? int.Parse(args[first + 1]) : 0);

            var lines = new BlockingCollection<string>();
            // Console.ReadLine blocks, so reading runs off the frame loop; as a background thread
            // it does not keep the process alive after a quit.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                // Marking the end of input lets the loop stop once every queued line has run.
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            var clock = System.Diagnostics.Stopwatch.StartNew();
            double gameSeconds = 0;
            while (!Engine.QuitRequested)
            {
                // While a wait is pending, lines stay queued but frames keep running, so game time
                // catches up.
                if (Time.time >= waitUntil)
                {
                    // TryTake does not block: on an empty queue that is still open the loop just
                    // runs another frame.
                    if (lines.TryTake(out var line)) Execute(line);
                    else if (lines.IsCompleted) break;
                }
                Engine.Frame(Step);
                gameSeconds += Step;
                // Game time scaled to real time, minus real time spent; at speed 1 after 30 frames
                // (1.0 s) and 0.4 s elapsed it sleeps 0.6 s, and when behind it sleeps not at all.
                var ahead = gameSeconds / speed - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            Console.WriteLine("bye");
            return 0;
        }

        static void Execute(string line)
        {
            // A null separator array splits on any whitespace.
            var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # are skipped without an echo.
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            Console.WriteLine("> " + line.Trim());
            if (!Commands.TryGetValue(words[0], out var command))
            {
                Console.WriteLine("unknown command; help lists them");
                return;
            }
            // Any exception from a handler, such as a missing argument or no matching object, is
            // printed and the loop goes on.
            try { command.Run(words.Skip(1).ToArray()); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }

        static void AddCommands()
        {
            Commands["help"] = ("help", a => { foreach (var c in Commands.Values) Console.WriteLine("  " + c.Usage); });
            Commands["quit"] = ("quit", a => Application.Quit());
            // Relative to the current game time: at 3.0, `wait 2` holds input until 5.0.
            Commands["wait"] = ("wait <seconds>   (game time)", a => waitUntil = Time.time + float.Parse(a[0], CultureInfo.InvariantCulture));
            // The words are rejoined with single spaces, so a path containing spaces still
            // matches.
            Commands["show"] = ("show [path]   (the active objects, their texts, values and images)", a => Show(a.Length > 0 ? string.Join(" ", a) : null));
            Commands["click"] = ("click <path>   (a UI element, by its path or the end of it)", a => Click(string.Join(" ", a)));
            Commands["tap"] = ("tap <x> <z> [y]   (a point of the world, through the main camera; y 0 is the ground)", a => Tap(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture), a.Length > 2 ? float.Parse(a[2], CultureInfo.InvariantCulture) : 0f));
            Commands["answer"] = ("answer   (the open native dialog's button)", a => Console.WriteLine(AndroidDialogs.Answer() ? "answered" : "no dialog is open"));
            Commands["menu"] = ("menu <path> : <item>   (a component's [ContextMenu] item, as the editor runs it)", a => ContextMenu(string.Join(" ", a)));
        }

        // ---- finding objects ----

        internal static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // The active object whose path is the given one or ends with it.
        internal static GameObject Find(string path)
        {
            path = path.Trim('/');
            // The suffix must start after a "/", so "Play" matches "Canvas/Play" but not
            // "Canvas/Replay".
            var found = Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
                .Where(g => { var p = PathOf(g.transform); return p == path || p.EndsWith("/" + path); }).ToArray();
            if (found.Length == 0) throw new ArgumentException("no active object at " + path);
            // With several matches the first one found is used, and the one taken is printed.
            if (found.Length > 1) Console.WriteLine($"({found.Length} objects match; taking {PathOf(found[0].transform)})");
            return found[0];
        }

        static void Click(string path)
        {
            var target = Find(path);
            // The non-short-circuit | sends all three events even when an earlier one is taken;
            // the click counts as taken if any of them returned true.
            var taken = Engine.Pointer(target, PointerEvent.Down) | Engine.Pointer(target, PointerEvent.Up) | Engine.Pointer(target, PointerEvent.Click);
            if (!taken) Console.WriteLine("nothing there takes a click");
        }

        // Presses and releases the mouse over a world point, one frame each, as a tap does.
        internal static void Tap(float x, float z, float y = 0f)
        {
            var camera = Camera.main ?? throw new InvalidOperationException("no main camera");
            // The point is projected once, so press and release land on the same screen position,
            // each held for one frame.
            var screen = camera.WorldToScreenPoint(new Vector3(x, y, z));
            Engine.SetMouse(screen, true);
            Engine.Frame(Step);
            Engine.SetMouse(screen, false);
            Engine.Frame(Step);
        }

        static void ContextMenu(string argument)
        {
            // Exactly one colon is required, so an item name containing a colon is rejected.
            var parts = argument.Split(':');
            if (parts.Length != 2) throw new ArgumentException("menu <path> : <item>");
            var item = parts[1].Trim();
            // The first method carrying the item, in component order, runs with no arguments, and
            // the search stops there.
            foreach (var component in Find(parts[0].Trim()).GetComponents<MonoBehaviour>())
            foreach (var method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.GetCustomAttributes<UnityEngine.ContextMenu>().Any(m => m.menuItem == item))
                {
                    method.Invoke(component, null);
                    return;
                }
            throw new ArgumentException("no [ContextMenu(\"" + item + "\")] there");
        }

        // ---- the screen ----

        // Prints the active objects (under path, or every root) with what a player sees of them.
        static void Show(string path)
        {
            // With a path only the first matching object's subtree prints; without one every root
            // object prints.
            var roots = path != null ? new[] { Find(path) }
                : Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();
            var text = new StringBuilder();
            foreach (var root in roots) Show(root.transform, 0, text);
            Console.Write(text.ToString());
        }

        static void Show(Transform t, int depth, StringBuilder text)
        {
            // An inactive object is skipped together with all its children.
            if (!t.gameObject.activeInHierarchy) return;
            var seen = Seen(t.gameObject);
            // Each depth level indents by two spaces.
            text.Append(' ', depth * 2).Append(t.name);
            if (seen.Length > 0) text.Append("  ").Append(seen);
            text.Append('\n');
            foreach (Transform child in t) Show(child, depth + 1, text);
        }

        // What shows of one object: its texts, images, and whether its button takes a press.
        internal static string Seen(GameObject go)
        {
            var parts = new List<string>();
            foreach (var c in go.GetComponents<Component>())
            {
                // A disabled Behaviour shows nothing, while components that are not Behaviours are
                // always looked at.
                if (c is Behaviour b && !b.enabled) continue;
                switch (c)
                {
                    // Newlines are escaped so each object stays on one output line.
                    case Text label when label.text.Length > 0: parts.Add("\"" + label.text.Replace("\n", "\\n") + "\""); break;
                    case Image image when image.sprite != null:
                        // A partly filled image adds its fill, so a sprite named Heart at 0.5
                        // prints "[Heart 0.5]"; a full fill of 1 prints only the name.
                        parts.Add("[" + image.sprite.name + (image.fillAmount < 1f ? $" {image.fillAmount:0.##}" : "") + "]"); break;
                    case Button button: parts.Add(button.interactable ? "(button)" : "(button, off)"); break;
                }
            }
            return string.Join(" ", parts);
        }
    }
}
