/*
 * Easing functions map a normalized time t, meant to run from 0 to 1, to a progress value that
 * mostly starts at 0 and ends at 1. In variants start slowly, Out variants finish slowly, and
 * InOut variants run the In shape on the first half and the mirrored Out shape on the second. Back
 * overshoots, Bounce and Elastic oscillate, and Quad through Quint, Sine, Expo and Circ differ in
 * steepness. Many bodies assign t inside expressions (t -= 1), so later uses of t in the same
 * expression see the shifted value.
 */
using UnityEngine;

namespace Assets._Scripts.All
{
    //анимация кривых
    public class Ease
    {
        public static float InBack(float t)
        {
            // Sets the depth of the dip below zero before the rise; larger values dip further.
            float s = 1.70158f;
            float postFix = t;
            return postFix * t * ((s + 1) * t - s);
        }

        public static float InBounce(float t)
        {
            // Mirrors OutBounce in time and value. Example: t = 0.25 gives 1 - OutBounce(0.75).
            return 1.0f - OutBounce(1.0f - t);
        }

        public static float InCirc(float t)
        {
            // For t at or past 1 this returns t itself, because 1 - t*t would be negative and Sqrt
            // would give NaN.
            if (t >= 1.0f)
            {
                return t;
            }

            return -1f * (Mathf.Sqrt(1f - t * t) - 1f);
        }

        public static float InCubic(float t)
        {
            return t * t * t;
        }

        public static float InElastic(float t)
        {
            float s = 1.70158f;
            float p = 0;
            float a = 1.0f;
            if (t == 0.0f)
            {
                return 0.0f;
            }

            if (t == 1.0f)
            {
                return 1.0f;
            }

            if (p == 0)
            {
                p = 0.3f;
            }

            // With a fixed at 1 this test is false, and the else branch gives s = 0.3/(2π)·asin(1)
            // = 0.3/4 = 0.075.
            if (a < 1.0f)
            {
                a = 1.0f;
                s = p / 4.0f;
            }
            else
            {
                s = p / (2.0f * Mathf.PI) * Mathf.Asin(1.0f / a);
            }

            // The t -= 1 inside Pow runs first, so Sin also sees t - 1. At t = 0.5 the envelope is
            // 2^-5 = 1/32.
            return -(a * Mathf.Pow(2, 10 * (t -= 1)) * Mathf.Sin((t * 1.0f - s) * (2.0f*Mathf.PI) / p));
        }

        public static float InExpo(float t)
        {
            // The guard makes the start exactly 0, since 2^-10 is about 0.00098, not 0.
            return (t == 0.0f) ? (0.0f) : 1.0f * Mathf.Pow(2.0f, 10.0f * (t / 1.0f - 1.0f));
        }

        public static float InOutBack(float t)
        {
            float s = 1.70158f;
            // Dividing by 1/2 doubles t, so each half of the input spans 0..1 (first half) or 1..2
            // (second). The *= 1.525 raises the overshoot to about 2.59.
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                float c = 1.0f;
                return c / 2.0f * (t * t * (((s *= (1.525f)) + 1f) * t - s));
            }

            float c2 = 1.0f;
            // Shifting by 2 makes the second half run t from -1 to 0.
            float postFix = t -= 2.0f;
            return c2 / 2.0f * (postFix * t * (((s *= (1.525f)) + 1f) * t + s) + 2f);
        }

        public static float InOutBounce(float t)
        {
            if (t < 0.5f)
            {
                // Example: t = 0.25 gives InBounce(0.5) * 0.5.
                return InBounce(t * 2.0f) * 0.5f;
            }

            return OutBounce(t * 2.0f - 1.0f) * 0.5f + 0.5f;
        }

        public static float InOutCirc(float t)
        {
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return -1.0f / 2.0f * (Mathf.Sqrt(1.0f - t * t) - 1.0f);
            }

            float c = 0.5f;
            float b = 1.0f;
            float postTime = t -= 2.0f;
            // Both factors equal t - 2 after the assignment.
            return c * (Mathf.Sqrt(b - postTime * t) + 1.0f);
        }

        public static float InOutCubic(float t)
        {
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return 0.5f * t * t * t;
            }

            float c = 0.5f;
            float postTime = t -= 2.0f;
            return c * (postTime * t * t + 2.0f);
        }

        public static float InOutElastic(float t)
        {
            float s = 1.70158f;
            float p = 0;
            float a = 1.0f;
            if (t == 0.0f)
            {
                return 0.0f;
            }

            // After doubling, 2 means the input was exactly 1.
            if ((t /= 1.0f / 2.0f) == 2.0f)
            {
                return 1.0f;
            }

            if (p == 0)
            {
                // A longer period (0.45) than the one-sided elastics, spread over both halves.
                p = (0.3f * 1.5f);
            }

            if (a < 1.0f)
            {
                a = 1.0f;
                s = p / 4.0f;
            }
            else
            {
                s = p / (2.0f * Mathf.PI) * Mathf.Asin(1.0f / a);
            }

            if (t < 1.0f)
            {
                float postTime = t -= 1.0f;
                return (-0.5f * (a * Mathf.Pow(2.0f, 10f * postTime) * Mathf.Sin((t * 1.0f - s) * (2.0f*Mathf.PI) / p)));
            }

            float postTime2 = t -= 1.0f;
            // The 2^(-10·t) factor shrinks the oscillation toward 1 over the second half.
            return a * Mathf.Pow(2.0f, -10f * postTime2) * Mathf.Sin((t * 1.0f - s) * (2.0f*Mathf.PI) / p) * 0.5f +1.0f;
        }

        public static float InOutExpo(float t)
        {
            if (t == 0.0f)
            {
                return 0.0f;
            }

            if (t == 1.0f)
            {
                return 1.0f;
            }

            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return 0.5f * Mathf.Pow(2.0f, 10.0f * (t - 1.0f));
            }

            float c = 0.5f;
            float postTime = t -= 1.0f;
            return c * (-Mathf.Pow(2.0f, -10.0f * postTime) + 2.0f);
        }

        public static float InOutQuad(float t)
        {
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return 0.5f * t * t;
            }

            float c = -0.5f;
            float postTime = t -= 1.0f;
            // Example: t = 0.75 gives 0.875.
            return c * ((postTime) * (t - 2.0f) - 1.0f);
        }

        public static float InOutQuart(float t)
        {
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return 0.5f * t * t * t * t;
            }

            float c = -0.5f;
            float postTime = t -= 2.0f;
            return c * (postTime * t * t * t - 2.0f);
        }

        public static float InOutQuint(float t)
        {
            if ((t /= 1.0f / 2.0f) < 1.0f)
            {
                return 0.5f * t * t * t * t * t;
            }

            float c = 0.5f;
            float postTime = t -= 2.0f;
            return c * (postTime * t * t * t * t + 2.0f);
        }

        public static float InOutSine(float t)
        {
            // A half cosine wave from 0 to 1. Example: t = 0.5 gives 0.5.
            return -0.5f * (Mathf.Cos(Mathf.PI * t / 1.0f) - 1.0f);
        }

        public static float InQuad(float t)
        {
            return t * t;
        }

        public static float InQuart(float t)
        {
            return t * t * t * t;
        }

        public static float InQuint(float t)
        {
            return t * t * t * t * t;
        }

        public static float InSine(float t)
        {
            return -1.0f * Mathf.Cos(t/1.0f * (Mathf.PI/2.0f)) + 1.0f;
        }

        public static float OutBack(float t)
        {
            float s = 1.70158f;
            float c = 1.0f;
            // Shifts t to t - 1, so it runs from -1 to 0.
            float postTime = t = t / 1.0f - 1.0f;
            return c * ((postTime) * t * ((s + 1f) * t + s) + 1f);
        }

        public static float OutBounce(float t)
        {
            if ((t /= 1f) < (1 / 2.75))
            {
                // 7.5625 is 2.75², so this first arc reaches exactly 1 at t = 1/2.75.
                return 1.0f * (7.5625f * t * t);
            }

            if (t < (2 / 2.75))
            {
                // This shifts by 1.5/2.75, the centre of the second arc, where it dips to 0.75.
                float postTime = t -= 1.5f / 2.75f;
                return 7.5625f * postTime * t + 0.75f;
            }

            if (t < (2.5 / 2.75))
            {
                // The third arc is centred at 2.25/2.75 and dips to 0.9375.
                float postTime2 = t -= 2.25f / 2.75f;
                return 7.5625f * postTime2 * t + 0.9375f;
            }

            float postTime3 = t -= 2.625f / 2.75f;
            // The last, smallest arc is centred at 2.625/2.75 and dips to 0.984375.
            return 7.5625f * postTime3 * t + 0.984375f;
        }

        public static float OutCirc(float t)
        {
            float c = 1.0f;
            float b = 1.0f;
            float postTime = t -= 1.0f;
            return c * (Mathf.Sqrt(b - postTime * t));
        }

        public static float OutCubic(float t)
        {
            float c = 1.0f;
            float postTime = t = t / 1.0f - 1.0f;
            return c * (postTime * t * t + 1.0f);
        }

        public static float OutElastic(float t)
        {
            float s = 1.70158f;
            float p = 0;
            float a = 1.0f;
            if (t == 0.0f)
            {
                return 0.0f;
            }

            if (t == 1.0f)
            {
                return 1.0f;
            }

            if (p == 0)
            {
                p = 0.3f;
            }

            if (a < 1.0f)
            {
                a = 1.0f;
                s = p / 4.0f;
            }
            else
            {
                s = p / (2.0f * Mathf.PI) * Mathf.Asin(1.0f / a);
            }

            // The oscillation decays by 2^(-10·t) around 1.
            return a * Mathf.Pow(2.0f, -10f * t) * (Mathf.Sin((t * 1.0f - s) * (2.0f*Mathf.PI) / p)) + 1.0f;
        }

        public static float OutExpo(float t)
        {
            // Without the guard, t = 1 would give 1 - 2^-10, about 0.99902, instead of exactly 1.
            return (t == 1.0f) ? 1.0f : 1.0f * (-(Mathf.Pow(2.0f, -10.0f * t / 1f)) + 1f);
        }

        public static float OutQuad(float t)
        {
            // Example: t = 0.5 gives 0.75.
            return -1.0f * t * (t - 2.0f);
        }

        public static float OutQuart(float t)
        {
            float c = -1.0f;
            float postTime = t = t / 1.0f - 1.0f;
            return c * (postTime * t * t * t - 1.0f);
        }

        public static float OutQuint(float t)
        {
            float postTime = t -= 1.0f;
            return  (postTime * t * t * t * t + 1.0f);
        }

        public static float OutSine(float t)
        {
            return 1.0f * Mathf.Sin(t / 1.0f * (Mathf.PI / 2.0f));
        }

        public static float Linear(float t)
        {
            return t;
        }
    }


}
