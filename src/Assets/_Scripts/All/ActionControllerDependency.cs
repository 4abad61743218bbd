/*
 * Animates a Transform's local position and scale along AnimationCurves, between start and end
 * values that are passed to Play or taken from Default. Play starts a coroutine that picks one
 * curve per axis, may mirror each move curve, and then writes localPosition and localScale once
 * per frame until the longest curve's last key time has passed. Each axis clamps time to its own
 * curve's end, so shorter curves hold their final value while longer ones finish. onComplete runs
 * once, after the loop ends.
 */
using System;
using Assets._Scripts.All.Attributes;
using UnityEngine;

namespace Assets._Scripts.All
{
    public class ActionControllerDependency : ActionController
    {
        /// <summary>
        /// Z-axis move curves. Index 0 is used unless isRandomBetweenZMoveCurves is set, in which
        /// case Some() chooses from the array. While moving is on, an empty array throws on [0].
        /// </summary>
        public AnimationCurve[] moveCurvesZ;
        /// <summary>
        /// Read only when scaling is on and samescale is false.
        /// </summary>
        public AnimationCurve[] scaleCurvesZ;
        public bool isRandomBetweenZMoveCurves;
        /// <summary>
        /// When set, each play has about an even chance of running the Z move curve mirrored.
        /// </summary>
        public bool isRandomDirectionZ;
        public bool isRandomBetweenZScaleCurves;
        
        /// <summary>
        /// Endpoints of one play. Position and scale are animated from start by curve values
        /// combined with end minus start.
        /// </summary>
        [Serializable]
        public struct Dependencies
        {
            public Vector3 startPosition;
            public Vector3 endPosition;
            public Vector3 startRotation;
            public Vector3 endRotation;
            public Vector3 startScale;
            public Vector3 endScale;
            public float startFade;
            public float endFade;
        }
        
        /// <summary>
        /// Used whenever Play is called without dependencies.
        /// </summary>
        public Dependencies Default;
        
        /// <summary>
        /// Returns the Coroutine so the caller can yield on it or stop it. It runs on this
        /// component, so disabling or destroying the component stops it.
        /// </summary>
        public Coroutine Play(Transform tr, Action onComplete, Dependencies? dependencies = null)
        {
            if (!dependencies.HasValue)
            {
                dependencies = Default;
            }
            
            return StartCoroutine(_Play(onComplete, tr, dependencies.Value));
        }
        
        private System.Collections.IEnumerator _Play(Action onComplete, Transform tr, Dependencies dependencies)
        {
            //move
            var deltaLocalPos = dependencies.endPosition - dependencies.startPosition;
            var deltaLocalScale = dependencies.endScale - dependencies.startScale;
            
            // Null when moving is off, which makes this axis's duration 0 further down.
            AnimationCurve moveCurveX = isMoveFlag ? isRandomBetweenXMoveCurves ? moveCurvesX.Some() : moveCurvesX[0] : null;
            // On about half of the plays every key value and tangent is negated so the move runs
            // the other way, mirrored. The keys go into a new curve, leaving the assigned one
            // unchanged.
            if (isMoveFlag && isRandomDirectionX && UnityEngine.Random.value > 0.5f)
            {
                Keyframe[] keyframes = new Keyframe[moveCurveX.length];
                for (int i = 0; i < keyframes.Length; ++i)
                {
                    keyframes[i] = new Keyframe(moveCurveX[i].time, -moveCurveX[i].value, -moveCurveX[i].inTangent, -moveCurveX[i].outTangent);
                }
                
                moveCurveX = new AnimationCurve(keyframes);
            }
            
            AnimationCurve moveCurveY = isMoveFlag ? isRandomBetweenYMoveCurves ? moveCurvesY.Some() : moveCurvesY[0] : null;
            if (isMoveFlag && isRandomDirectionY && UnityEngine.Random.value > 0.5f)
            {
                Keyframe[] keyframes = new Keyframe[moveCurveY.length];
                for (int i = 0; i < keyframes.Length; ++i)
                {
                    keyframes[i] = new Keyframe(moveCurveY[i].time, -moveCurveY[i].value, -moveCurveY[i].inTangent, -moveCurveY[i].outTangent);
                }
                
                moveCurveY = new AnimationCurve(keyframes);
            }

            AnimationCurve moveCurveZ = isMoveFlag ? isRandomBetweenZMoveCurves ? moveCurvesZ.Some() : moveCurvesZ[0] : null;
            if (isMoveFlag && isRandomDirectionZ && UnityEngine.Random.value > 0.5f)
            {
                Keyframe[] keyframes = new Keyframe[moveCurveZ.length];
                for (int i = 0; i < keyframes.Length; ++i)
                {
                    keyframes[i] = new Keyframe(moveCurveZ[i].time, -moveCurveZ[i].value, -moveCurveZ[i].inTangent, -moveCurveZ[i].outTangent);
                }
                
                moveCurveZ = new AnimationCurve(keyframes);
            }
            
            //scale
            var scaleCurveX = isScaleFlag ? isRandomBetweenXScaleCurves ? scaleCurvesX.Some() : scaleCurvesX[0] : null;
            // In samescale mode, only the X curve is chosen and it drives all three scale axes. Y
            // and Z stay null and count as 0 duration.
            var scaleCurveY = isScaleFlag && !samescale ? isRandomBetweenYScaleCurves ? scaleCurvesY.Some() : scaleCurvesY[0] : null;
            var scaleCurveZ = isScaleFlag && !samescale ? isRandomBetweenZScaleCurves ? scaleCurvesZ.Some() : scaleCurvesZ[0] : null;

            //(max time
            var moveXTime = moveCurveX != null ? moveCurveX[moveCurveX.length - 1].time : 0;
            var moveYTime = moveCurveY != null ? moveCurveY[moveCurveY.length - 1].time : 0;
            var moveZTime = moveCurveZ != null ? moveCurveZ[moveCurveZ.length - 1].time : 0;
            var scaleXTime = scaleCurveX != null ? scaleCurveX[scaleCurveX.length - 1].time : 0;
            var scaleYTime = scaleCurveY != null ? scaleCurveY[scaleCurveY.length - 1].time : 0;
            var scaleZTime = scaleCurveZ != null ? scaleCurveZ[scaleCurveZ.length - 1].time : 0;
            
            // Example: X ends at 1.0 and Y at 0.5, so the loop runs about 1.0 s and Y holds its
            // 0.5 s value for the rest.
            var time = Mathf.Max(moveXTime, moveYTime, moveZTime, scaleXTime, scaleYTime, scaleZTime);

            var timeAtCurve = 0f;

            // Wall-clock reference for the mode that ignores Time.timeScale.
            var systemTime = DateTime.Now;
            
            // Using <= allows one frame past the end, where every clamped curve evaluates at its
            // last key, so the final pose is exact. With no curves (time 0), this still waits one
            // frame before onComplete.
            while (timeAtCurve <= time)
            {
                // Scaled mode adds Time.deltaTime, which stops when the game is paused. Otherwise
                // it adds the real seconds since systemTime was last set, so the animation still
                // advances at timeScale 0.
                timeAtCurve += isTimeScaleAddiction ? Time.deltaTime : (float)(DateTime.Now - systemTime).TotalSeconds;

                //move
                if (isMoveFlag)
                {
                    // Writes every frame, so the animation overrides any other change to
                    // localPosition while it runs.
                    tr.localPosition = dependencies.startPosition + new Vector3(
                        moveCurveX.Evaluate(Mathf.Clamp(timeAtCurve, 0, moveXTime)),
                        moveCurveY.Evaluate(Mathf.Clamp(timeAtCurve, 0, moveYTime)),
                        moveCurveZ.Evaluate(Mathf.Clamp(timeAtCurve, 0, moveZTime))).Mask(deltaLocalPos);
                }
                
                //scale
                if (isScaleFlag)
                {
                    if (samescale)
                    {
                        // Example: start (1,1,1), end (2,2,2), curve value 0.5 gives
                        // (1.5,1.5,1.5).
                        tr.localScale = dependencies.startScale + deltaLocalScale*scaleCurveX.Evaluate(Mathf.Clamp(timeAtCurve, 0, scaleXTime));
                    }
                    else
                    {
                        tr.localScale = dependencies.startScale+ new Vector3(
                            scaleCurveX.Evaluate(Mathf.Clamp(timeAtCurve, 0, scaleXTime)),
                            scaleCurveY.Evaluate(Mathf.Clamp(timeAtCurve, 0, scaleYTime)),
                            scaleCurveZ.Evaluate(Mathf.Clamp(timeAtCurve, 0, scaleZTime))).Mask(deltaLocalScale);
                    }
                }

                if (!isTimeScaleAddiction)
                {
                    // Resetting here makes the next increment measure only that one frame.
                    systemTime = DateTime.Now;
                }

                yield return null;
            }

            // Skipped entirely if the coroutine is stopped early.
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }
}
