using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.All
{
    /// <summary>
    /// Plays a move and a scale on a transform by X and Y animation curves. A move curve gives the
    /// offset from the start local position, a scale curve the factor on the start local scale.
    /// </summary>
    public class ActionController : MonoBehaviour
    {
        public bool isMoveFlag;
        public bool isScaleFlag;
        /// <summary>
        /// Scales all three axes by the X scale curve.
        /// </summary>
        public bool samescale;
        /// <summary>
        /// Runs on game time, which Time.timeScale slows; otherwise on real time.
        /// </summary>
        public bool isTimeScaleAddiction;

        public AnimationCurve[] moveCurvesX;
        public AnimationCurve[] moveCurvesY;
        public bool isRandomBetweenXMoveCurves;
        public bool isRandomBetweenYMoveCurves;
        public bool isRandomDirectionX;
        public bool isRandomDirectionY;

        public AnimationCurve[] scaleCurvesX;
        public AnimationCurve[] scaleCurvesY;
        public bool isRandomBetweenXScaleCurves;
        public bool isRandomBetweenYScaleCurves;

        /// <summary>
        /// Runs as a coroutine on this component; onComplete, which may be null, is called when the
        /// longest curve has ended.
        /// </summary>
        public Coroutine Play(Transform tr, Action onComplete)
        {
            return StartCoroutine(_Play(tr, onComplete));
        }

        private IEnumerator _Play(Transform tr, Action onComplete)
        {
            var startPosition = tr.localPosition;
            var startScale = tr.localScale;

            // Without random choice the first curve is taken; a random direction flips the move
            // on about half of the plays.
            var moveX = isMoveFlag ? Pick(moveCurvesX, isRandomBetweenXMoveCurves) : null;
            var moveY = isMoveFlag ? Pick(moveCurvesY, isRandomBetweenYMoveCurves) : null;
            var directionX = isRandomDirectionX && UnityEngine.Random.value > 0.5f ? -1f : 1f;
            var directionY = isRandomDirectionY && UnityEngine.Random.value > 0.5f ? -1f : 1f;
            var scaleX = isScaleFlag ? Pick(scaleCurvesX, isRandomBetweenXScaleCurves) : null;
            var scaleY = isScaleFlag && !samescale ? Pick(scaleCurvesY, isRandomBetweenYScaleCurves) : scaleX;

            var time = Mathf.Max(EndTime(moveX), EndTime(moveY), EndTime(scaleX), EndTime(scaleY));
            var timeAtCurve = 0f;
            while (timeAtCurve <= time)
            {
                timeAtCurve += isTimeScaleAddiction ? Time.deltaTime : Time.unscaledDeltaTime;
                if (isMoveFlag)
                {
                    tr.localPosition = startPosition + new Vector3(directionX * moveX.Evaluate(timeAtCurve), directionY * moveY.Evaluate(timeAtCurve), 0);
                }
                if (isScaleFlag)
                {
                    tr.localScale = new Vector3(startScale.x * scaleX.Evaluate(timeAtCurve), startScale.y * scaleY.Evaluate(timeAtCurve),
                        samescale ? startScale.z * scaleX.Evaluate(timeAtCurve) : startScale.z);
                }
                yield return null;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }

        private static AnimationCurve Pick(AnimationCurve[] curves, bool isRandom)
        {
            return isRandom ? curves.Some() : curves[0];
        }

        private static float EndTime(AnimationCurve curve)
        {
            return curve != null ? curve[curve.length - 1].time : 0;
        }
    }
}
