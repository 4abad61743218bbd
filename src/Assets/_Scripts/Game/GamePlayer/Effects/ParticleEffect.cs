/*
 * Drives a ParticleSystem, together with its child systems, as an Effect; ParticleRotation also
 * turns the particles to match the followed target's yaw. Stop clears IsRegistrate, which ends any
 * follow loop that Registrate started on that loop's next frame.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    [AddComponentMenu("Effect/ParticleEffect")]
    class ParticleEffect: Effect
    {
        public ParticleSystem ParticleSystem;

        public override void Stop()
        {
            // Clearing the flag first lets the follow coroutine exit even when stopping the
            // particle system throws.
            IsRegistrate = false;

            // An unassigned ParticleSystem throws here; the error is logged with the object's name
            // and not rethrown.
            try
            {
                ParticleSystem.Stop(true);
            }
            catch (Exception)
            {
                
                Debug.LogError("No effect to assign " + name);
            }
        }

        public override void Play()
        {
            try
            {
                ParticleSystem.Play(true);
            }
            catch (Exception)
            {

                Debug.LogError("No effect to assign " + name);
            }
        }
    }

    class ParticleRotation: ParticleEffect
    {
        protected override IEnumerator _Registrate(Transform target, Vector3 offset)
        {
            // These first reads happen before the loop, so they use target without the alive check
            // the loop makes.
            transform.position = target.position + offset;
            transform.rotation = target.rotation;
            var main = ParticleSystem.main;
            main.startRotation = transform.eulerAngles.y* Mathf.Deg2Rad;
            Vector3 lastPosition = target.position;
            var lastRotation = transform.rotation;
            while (IsRegistrate && target)
            {
                
                if (target.position != lastPosition)
                {
                    transform.position = target.position + offset;
                    lastPosition = target.position;
                }
                if(lastRotation!= target.rotation)
                {
                    transform.rotation = target.rotation;
                    var modul = ParticleSystem.rotationOverLifetime;
                    // Yaw is converted to radians for the module: 90 degrees becomes about 1.571.
                    modul.y = target.eulerAngles.y * Mathf.Deg2Rad;
                    lastRotation = target.rotation;
                }
                yield return null;
            }
            if (!target)
            {
                Stop();
            }
        }
    }
}
