/*
 * Moves a projectile from its spawn point to a target along a straight line plus a vertical arc,
 * then plays its impact sound and hands itself back through UseToReturn. WrappTransform decides
 * whether the destination is read once or followed every frame. Move starts the _Move coroutine.
 * Subclasses override _Move, or they wrap onEnd and switch RenurnOnEnd off to take over the
 * return.
 */
namespace Assets._Scripts.Game.GamePlayer
{
	using System.Collections;
	using UnityEngine;
	using System.Collections.Generic;

	using AudioControl;
	using System;

    /// <summary>
    /// A building's position is copied at construction. Any other target is followed through its
    /// live Transform.
    /// </summary>
    class WrappTransform
    {
        bool isBuilding;
        Vector3 buildingPosition;
        Transform targetTransform;


        public Vector3 GetTransformPosition
        {
            get
            {
                if (isBuilding) return buildingPosition;
                else return targetTransform.position;
            }
            set
            {

            }
        }
        public WrappTransform(Target target)
        {
			
            if (target.IsBuilding) {
                isBuilding = true;
                buildingPosition =target.transform.position;
            }else{
                targetTransform = target.transform;
            }
        }
    }

    class Shell : MonoBehaviour, IAudible
    {
        public bool test;
        public string audioTag;

        [Header("Перемещения")] 
        
        public AnimationCurve moveCurveY;

        private TrailRenderer[] _trailRenderers;
        private ParticleSystem[] _particleSystem;

        public System.Action<Shell> UseToReturn;

        /// <summary>
        /// When false, _Move does not call UseToReturn, and a subclass must do it.
        /// </summary>
        protected bool RenurnOnEnd = true; 

        protected TrailRenderer[] TrailRenderers
        {
            get { return _trailRenderers ?? (_trailRenderers = GetComponentsInChildren<TrailRenderer>()); }
        }

		protected ParticleSystem[] ParticleSystems
		{
			get { return _particleSystem ?? (_particleSystem = GetComponentsInChildren<ParticleSystem>()); }
		}

        public string AudioTag { get { return audioTag; } }

        public virtual void Move(ITarget target, Action onEnd) { StartCoroutine(_Move(target, onEnd)); } 
        public virtual void Stop() { }

        protected virtual IEnumerator _Move(ITarget target, Action onEnd)
        {
            var startPos = transform.position;

            // The flight length in curve time is the last key's time, so moveCurveY needs at least
            // one key.
            var moveYTime = moveCurveY[moveCurveY.length - 1].time;

            var timeAtCurve = 0f;

            var tick = 0;

            WrappTransform wrappTransfor = new WrappTransform((Target)target);

            var dist = Vector3.Distance(startPos, wrappTransfor.GetTransformPosition);
            // Mathf.Lerp clamps its t, so distance 0 gives 7, distance 5 gives 4, and distance 10
            // or more gives 1. Higher values both speed up progress and flatten the arc.
            float timescale = Mathf.Lerp(7f, 1f, dist / 10);

            transform.LookAt(wrappTransfor.GetTransformPosition + target.ObjectCenterOffset);

            while (timeAtCurve <= moveYTime)
            {
                var position = new Vector3(Mathf.Lerp(startPos.x, wrappTransfor.GetTransformPosition.x + target.ObjectCenterOffset.x, timeAtCurve / moveYTime),
                                           Mathf.Lerp(startPos.y, wrappTransfor.GetTransformPosition.y + target.ObjectCenterOffset.y, timeAtCurve / moveYTime) + moveCurveY.Evaluate(Mathf.Clamp(timeAtCurve, 0f, moveYTime)) / timescale,
                                           Mathf.Lerp(startPos.z, wrappTransfor.GetTransformPosition.z + target.ObjectCenterOffset.z, timeAtCurve / moveYTime));

                timeAtCurve += Time.deltaTime * timescale;

                tick++;

                // Facing is refreshed every second frame, toward the point the shell is about to
                // move to.
                if (tick == 2)
                {
                    tick = 0;
                    transform.LookAt(position);
                }
                transform.position = position;
                yield return null;
            }

            // The loop stops once curve time passes moveYTime, which is usually short of exactly t
            // = 1, so the shell is snapped onto the target centre.
            transform.position = new Vector3(wrappTransfor.GetTransformPosition.x + target.ObjectCenterOffset.x,
                                                    wrappTransfor.GetTransformPosition.y + target.ObjectCenterOffset.y,
                                                    wrappTransfor.GetTransformPosition.z + target.ObjectCenterOffset.z);

            AudioPlayer.Instance.PlayOnObject(transform, AudioTag);

            if(RenurnOnEnd) UseToReturn(this);

            if(onEnd != null) onEnd();
        }
    }
}
