/*
 * Projectile that follows the same straight-plus-arc path as Shell while spinning about its
 * initial right axis, then plays its sound and returns itself.
 */
using System.Collections;
using UnityEngine;

using Assets._Scripts.AudioControl;

namespace Assets._Scripts.Game.GamePlayer.Shells
{
    class RotateShell : Shell
    {
        public float TargetAngle;
        protected override IEnumerator _Move(ITarget target, System.Action onEnd)
        {
            var startPos = transform.position;

            var moveYTime = moveCurveY[moveCurveY.length - 1].time;

            var timeAtCurve = 0f;

            // Reads the target's Transform directly every frame, so even buildings are tracked
            // live. No final snap to the target is made.
            var targetTransform = ((MonoBehaviour) target).transform;

            var dist = Vector3.Distance(startPos, targetTransform.position);
            float timescale = Mathf.Lerp(7f, 1f, dist / 10);

            transform.LookAt(targetTransform.position + target.ObjectCenterOffset);

            var axis = transform.right;

            while (timeAtCurve <= moveYTime)
            {
                var position = new Vector3(Mathf.Lerp(startPos.x, targetTransform.position.x + target.ObjectCenterOffset.x , timeAtCurve/moveYTime),
                                           Mathf.Lerp(startPos.y, targetTransform.position.y + target.ObjectCenterOffset.y, timeAtCurve / moveYTime) + moveCurveY.Evaluate(Mathf.Clamp(timeAtCurve, 0f, moveYTime)) / timescale,
										   Mathf.Lerp(startPos.z, targetTransform.position.z + target.ObjectCenterOffset.z , timeAtCurve/moveYTime));

                timeAtCurve += Time.deltaTime * timescale;

                // Sets an absolute rotation that replaces the LookAt facing. TargetAngle 360 with
                // moveYTime 1 gives about one full turn over the flight.
                transform.rotation =  Quaternion.AngleAxis(TargetAngle * timeAtCurve, axis);
                transform.position = position;
               
                yield return null;
            }

            AudioPlayer.Instance.PlayOnObject(transform, AudioTag);
            // The return here is unconditional, because RenurnOnEnd is not checked.
            UseToReturn(this);
            if (onEnd != null) onEnd();
        }
    }
}
