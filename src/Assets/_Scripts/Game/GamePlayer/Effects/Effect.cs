/*
 * Base for effects that can play, stop and follow a transform. Registrate sets IsRegistrate and
 * starts _Registrate, which each frame puts this object at the target's position plus offset until
 * the flag is cleared or the target is destroyed; only the destroyed case calls Stop.
 */
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Effects
{
    public abstract class Effect : MonoBehaviour, IAudible
    {
        public string audioTag;

        protected bool IsRegistrate;

        public string AudioTag
        {
            get { return audioTag; }
        }

        public abstract void Stop();
        public abstract void Play();

        public virtual void Registrate(Transform target, Vector3 offset)
        {
            IsRegistrate = true;
            StartCoroutine(_Registrate(target, offset));
        }

        protected virtual IEnumerator _Registrate(Transform target, Vector3 offset)
        {
            while (IsRegistrate && target)
            {
                transform.position = target.position + offset;
                yield return null;
            }
            if (!target)
            {
                Stop();
            }
        }
    }
}
