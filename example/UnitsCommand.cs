// The battlefield as a player reads it: `units` lists every unit, building, castle and tower in play with its
// team, health, position, hex, what it is doing and the effects on it (`show` would print hundreds of objects). On
// the online battle's second player, who runs none of them, a unit has no hex and no action: its state comes over the
// network; the view number is the same on both players.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Assets._Scripts.Game.GamePlayer;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Example
{
    internal static class UnitsCommand
    {
        internal static void Add()
        {
            Program.Commands["units"] = ("units [team|name]   (the units and buildings in play: team, health, position, hex, action, effects)", List);
            Program.Commands["cells"] = ("cells   (the free cells of the open build grid: name and position to tap)", Cells);
        }

        // BuildPlace raises a marker, tagged BuildGrid and named "x z", over each free cell of the player's grid.
        static void Cells(string[] args)
        {
            var cells = Object.FindObjectsOfType<Collider>().Where(c => c.CompareTag("BuildGrid") && c.transform.position.y < 50f).ToArray();
            foreach (var c in cells.OrderBy(c => c.name))
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "cell {0,-6} at {1:0.0} {2:0.0}", c.name, c.transform.position.x, c.transform.position.z));
            Console.WriteLine(cells.Length == 0 ? "no build grid is open (click Build Button)" : cells.Length + " free cells");
        }

        static int View(Target t) => t.GetComponent<PhotonView>()?.viewID ?? 0;

        // The effects a unit bears (raised on it) and casts (raised by it as the user), with the seconds the last has
        // left; a one-shot effect raised n times in the last second shows "xn".
        static string Effects(EffectController controller)
        {
            if (controller == null) return "";
            string Of(string field, string side) => string.Join(", ",
                ((List<EffectController.EffectActions>)typeof(EffectController).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller))
                .Where(e => e.Time > Time.time).GroupBy(e => e.EffectId)
                .Select(g => string.Format(CultureInfo.InvariantCulture, "{0}{1}{2} {3:0.0}s", g.Key, side, g.Count() > 1 ? " x" + g.Count() : "", g.Max(e => e.Time) - Time.time)));
            return string.Join(", ", new[] { Of("_objectEffectsTarget", ""), Of("_objectEffectsUser", " (cast)") }.Where(s => s != ""));
        }

        static void List(string[] args)
        {
            var filter = string.Join(" ", args);
            var inPlay = Object.FindObjectsOfType<Target>()
                .Where(t => !(t is TempTarget) && t.IsRegistaratedTarget && t.transform.position.y < 50f)
                .Where(t => filter == "" || t.CommandId.ToString() == filter || t.name.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(t => t.CommandId).ThenBy(t => !t.IsBuilding).ThenBy(t => t.name).ThenBy(View).ToArray();
            var text = new StringBuilder();
            foreach (var t in inPlay)
            {
                var p = t.transform.position;
                var action = t.GetComponent<BasicPlayerController>()?.ActionName;
                text.AppendFormat(CultureInfo.InvariantCulture, "team {0}  {1,-22} view {8,-5} hp {2,5:0}/{3,-5:0} at {4,6:0.0} {5,6:0.0}{6}{7}\n",
                    t.CommandId, t.name.Replace("(Clone)", ""), t.Hp, t.MaxHp, p.x, p.z, t.Hex == null ? "" : $"  hex {t.Hex.Index.W},{t.Hex.Index.L}",
                    string.IsNullOrEmpty(action) ? "" : "  " + action, View(t));
                var effects = Effects(t.GetComponent<EffectController>());
                if (effects != "") text.Append("      effects ").Append(effects).Append('\n');
            }
            text.AppendFormat("{0} in play: team 0 {1}, team 1 {2}\n", inPlay.Length, inPlay.Count(t => t.CommandId == 0), inPlay.Count(t => t.CommandId == 1));
            Console.Write(text.ToString());
        }
    }
}
