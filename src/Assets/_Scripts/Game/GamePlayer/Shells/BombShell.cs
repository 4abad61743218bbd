/*
 * Projectile that shows a flight effect and, on impact, swaps it for a splash effect. It passes
 * the splash duration and its own return to All.Feature.Invoke instead of returning at impact.
 */
namespace Assets._Scripts.Game.GamePlayer.Shells
{
    using UnityEngine;
    using AudioControl;

    class BombShell : Shell 
    {
        public ParticleSystem FlyEffect;
        public ParticleSystem SpleshEffect;

        public override void Stop()
        {
            base.Stop();

            if (FlyEffect) FlyEffect.Clear(true);
        }

        public override void Move(ITarget target, System.Action onEnd)
        {
            RenurnOnEnd = false;

            if (FlyEffect) FlyEffect.Play(true);
            if (SpleshEffect) SpleshEffect.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            // += places this handler after the caller's onEnd, so the caller's callback runs
            // first. If onEnd is null, only this handler remains.
            onEnd += () =>
            {
                if (FlyEffect)
                {
                    FlyEffect.Stop(true);
                    FlyEffect.Clear(true);
                }

                if (SpleshEffect) SpleshEffect.Play(true);

                // With RenurnOnEnd off, this callback is the only path that returns the shell. It
                // receives the splash duration, or 0 when there is no splash effect.
                All.Feature.Invoke(SpleshEffect ? SpleshEffect.main.duration : 0f, () =>
                {
                    UseToReturn(this);
                });
            };

            base.Move(target, onEnd);
        }
    }
}
