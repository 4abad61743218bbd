/*
 * Plays a frame-by-frame sprite animation for a fixed time. Play starts _Effect, which cycles
 * Frames at FrameInSecond until Duration seconds pass and then clears the sprite; Stop only clears
 * IsRegistrate, which _Effect never reads.
 */
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    [AddComponentMenu("Effect/SpriteEffect")]
    class SpriteEffect : Effect
    {
        public SpriteRenderer SpriteRenderer;
        public float Duration;
        public float FrameInSecond;
        public Sprite[] Frames;

        public override void Stop()
        {
            IsRegistrate = false;
        }

        public override void Play()
        {
            StartCoroutine(_Effect());
        }

        /// <summary>
        /// Places the effect once and does not follow: it sits at the target and faces from it
        /// toward the second argument, which is used here as a point to look at.
        /// </summary>
        public override void Registrate(Transform target, Vector3 lookPoint)
        {
            transform.rotation = Quaternion.LookRotation(lookPoint - target.position);
            transform.position = target.position;
        }

        IEnumerator _Effect()
        {
            float exitTime = Duration + Time.time;
            int frameId = 0;
            // With FrameInSecond 10 each frame lasts 0.1 s, so Duration 1 shows about ten frames,
            // wrapping to the first after the last and advancing at most one step per rendered
            // frame.
            float frameTime = 1 / FrameInSecond;
            float nextFrameTime = frameTime + Time.time;
            SpriteRenderer.sprite = Frames[frameId];
            while (exitTime > Time.time)
            {
                if (nextFrameTime < Time.time)
                {
                    nextFrameTime = frameTime + Time.time;
                    frameId++;
                    if (frameId == Frames.Length)
                    {
                        frameId = 0;
                    }
                    SpriteRenderer.sprite = Frames[frameId];
                }
                yield return null;
            }
            SpriteRenderer.sprite = null;
        }
    }
}
