// Stand-in for the Unity engine's Resources and TextAsset: Load returns the assets that the host registered
// by path (UnityStandIn.Engine.RegisterAsset); a component type gets that component of a prefab.
using UnityStandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Engine.Asset(path);

        public static T Load<T>(string path) where T : Object
        {
            var asset = Engine.Asset(path);
            return asset as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) ? (asset as GameObject)?.GetComponent<T>() : null);
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }
}
