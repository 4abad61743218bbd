// `drag`: a finger moved across the screen over a few frames, as a phone reports it: touch 0 begins, moves and
// ends (Unity also moves the mouse with the first finger). On the world it pans the battle camera; on a UI element
// (a path first) it raises that element's pointer and drag events, at points given as fractions of its rectangle.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStandIn;

namespace Example
{
    internal static class DragCommand
    {
        const float Step = 1f / 30f;

        internal static void Add()
        {
            Program.Commands["drag"] = ("drag [ui path] <x1> <y1> <x2> <y2> [frames]   (a finger from one screen point to another, 1280x720;"
                + " on a UI element, 0..1 across its rectangle)", Drag);
        }

        static void Drag(string[] args)
        {
            var numbers = args.Reverse().TakeWhile(a => float.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out _)).Reverse()
                .Select(a => float.Parse(a, CultureInfo.InvariantCulture)).ToArray();
            if (numbers.Length < 4) throw new ArgumentException("drag [ui path] <x1> <y1> <x2> <y2> [frames]");
            var frames = numbers.Length > 4 ? Math.Max(1, (int)numbers[4]) : 10;
            var path = string.Join(" ", args.Take(args.Length - numbers.Length));
            Vector2 from = new Vector2(numbers[0], numbers[1]), to = new Vector2(numbers[2], numbers[3]);
            if (path.Length > 0) DragOn(Program.Find(path), from, to, frames);
            else Swipe(from, to, frames);
        }

        static void Swipe(Vector2 from, Vector2 to, int frames)
        {
            var camera = Camera.main;
            var before = camera != null ? camera.transform.position : Vector3.zero;
            var last = from;
            for (var i = 0; i <= frames + 1; i++)
            {
                var at = i > frames ? to : Vector2.Lerp(from, to, (float)i / frames);
                var phase = i == 0 ? TouchPhase.Began : i > frames ? TouchPhase.Ended : TouchPhase.Moved;
                Engine.SetTouches(new Touch { fingerId = 0, position = at, deltaPosition = at - last, phase = phase });
                Engine.SetMouse(at, phase != TouchPhase.Ended);
                last = at;
                Engine.Frame(Step);
            }
            if (camera != null) Console.WriteLine($"camera {Format(before)} -> {Format(camera.transform.position)}");
        }

        // The element's rectangle in screen space (the UI's world space); the points are fractions of it.
        static void DragOn(GameObject target, Vector2 from, Vector2 to, int frames)
        {
            var corners = new Vector3[4];
            ((RectTransform)target.transform).GetWorldCorners(corners);
            Vector2 Point(Vector2 f) => new Vector2(Mathf.Lerp(corners[0].x, corners[2].x, f.x), Mathf.Lerp(corners[0].y, corners[2].y, f.y));
            var taken = Engine.Pointer(target, PointerEvent.Down, Point(from));
            for (var i = 1; i <= frames; i++)
            {
                taken |= Engine.Pointer(target, PointerEvent.Drag, Point(Vector2.Lerp(from, to, (float)i / frames)));
                Engine.Frame(Step);
            }
            taken |= Engine.Pointer(target, PointerEvent.Up, Point(to));
            if (!taken) Console.WriteLine("nothing there takes a drag");
        }

        static string Format(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);
    }
}
