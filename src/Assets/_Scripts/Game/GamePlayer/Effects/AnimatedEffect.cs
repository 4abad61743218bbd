/*
 * Turns on a renderer and starts the ActionController on this transform, passing Stop as the
 * callback; Stop only hides the renderer again.
 */
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    [AddComponentMenu("Effect/AnimatedEffect")]
    class AnimatedEffect: Effect
    {
        public ActionController ActionController;
        public Renderer Renderer;

        public override void Stop()
        {
            Renderer.enabled = false;
        }

        public override void Play()
        {
            Renderer.enabled = true;
            ActionController.Play(transform, Stop);
        }
    }
}
