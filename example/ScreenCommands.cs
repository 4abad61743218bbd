// What a player would see or hear that `show` can't print: `sounds` (the clips playing now and their volume;
// nothing is heard here), `bars` (the health bars shown over units and buildings: colour, fill and the trailing
// damage strip) and `where` (an object's place in the world).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Assets._Scripts.Game;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    internal static class ScreenCommands
    {
        static readonly int Progress = Shader.PropertyToID("_Progress"), Follow = Shader.PropertyToID("_FollowProgress");

        internal static void Add()
        {
            Program.Commands["sounds"] = ("sounds   (the clips playing now, with their volume)", Sounds);
            Program.Commands["bars"] = ("bars   (the health bars shown: colour, fill, damage strip)", Bars);
            Program.Commands["where"] = ("where <path>   (an object's position in the world)", a =>
            {
                var p = Program.Find(string.Join(" ", a)).transform.position;
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "at {0:0.0} {1:0.0} {2:0.0}", p.x, p.y, p.z));
            });
        }

        static void Sounds(string[] args)
        {
            var playing = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying)
                .Select(s => string.Format(CultureInfo.InvariantCulture, "{0} {1:0.00}{2}", s.clip.name, s.volume, s.loop ? " (loop)" : "")).ToArray();
            Console.WriteLine(playing.Length == 0 ? "nothing is playing" : "playing: " + string.Join(", ", playing));
        }

        // A bar is seen while its renderer is on and its scale is not zero (it pops in on the first hit).
        static void Bars(string[] args)
        {
            var text = new StringBuilder();
            var shown = Object.FindObjectsOfType<HpBar>().Select(b => (Bar: b, Renderer: b.GetComponent<Renderer>()))
                .Where(b => b.Renderer != null && b.Renderer.enabled && b.Bar.transform.localScale.x > 0f && b.Bar.transform.position.y < 50f).ToArray();
            foreach (var (bar, renderer) in shown.OrderBy(b => b.Bar.transform.parent.name))
            {
                var m = renderer.material;
                text.AppendFormat(CultureInfo.InvariantCulture, "{0,-22} {1,-5} {2:0.00} (strip {3:0.00})\n", bar.transform.parent.name.Replace("(Clone)", ""),
                    m.color.g > m.color.r ? "green" : "red", m.GetFloat(Progress), m.GetFloat(Follow));
            }
            text.Append(shown.Length + " bars shown\n");
            Console.Write(text.ToString());
        }
    }
}
