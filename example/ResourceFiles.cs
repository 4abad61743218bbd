// Unity's Resources folder: every file under src/Assets/Resources (copied beside the example) is registered as a
// TextAsset by its path without the extension, the path Resources.Load takes; the battle grid is baked here.
using System;
using System.IO;
using GridBuilder = Assets._Scripts.Game.HexPathfinding.GridBuilder;
using UnityEngine;
using UnityStandIn;

namespace Example
{
    internal static class ResourceFiles
    {
        internal static void Register()
        {
            var root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (var file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                var path = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                Engine.RegisterAsset(path, new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) });
            }
            // The battle's hex grid, baked as the editor bakes it: GridBuilder's own grid over the 137 x 141 field, serialized.
            using (Engine.AssetScope())
            {
                var grid = new GameObject("BattleGrid").AddComponent<GridBuilder>();
                grid.BuildGrid(new Rect(0, 0, 137, 141), 1);
                Engine.RegisterAsset("BattleGrid", new TextAsset(grid.SerializeGrid()) { name = "BattleGrid" });
            }
        }
    }
}
