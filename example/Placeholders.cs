// Missing art and sound: blank placeholders named after what they stand for, so `show` can print them.
using UnityEngine;

namespace Example
{
    internal static class Placeholders
    {
        internal static Sprite Sprite(string name)
        {
            var sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }

        internal static AudioClip Clip(string name) => AudioClip.Create(name, 22050, 1, 44100, false);
    }
}
