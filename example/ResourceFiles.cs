// Unity's Resources folder: every file under src/Assets/Resources (copied beside the example) is registered as a
// TextAsset by its path without the extension, the path Resources.Load takes.
using System;
using System.IO;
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
        }
    }
}
