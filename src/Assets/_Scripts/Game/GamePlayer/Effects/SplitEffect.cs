/*
 * Forwards Play and Stop to UserEffect when IsUser is set and to TargetEffect otherwise;
 * Registrate is not forwarded and moves only this object.
 */
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    [AddComponentMenu("Effect/SplitEffect")]
    class SplitEffect : Effect
    {
        public Effect UserEffect;
        public Effect TargetEffect;
        public bool IsUser;

        public override void Stop()
        {
            Effect effect = IsUser ? UserEffect : TargetEffect;
            effect.Stop();
        }

        public override void Play()
        {
            Effect effect = IsUser ? UserEffect : TargetEffect;
            effect.Play();
        }
    }
}
