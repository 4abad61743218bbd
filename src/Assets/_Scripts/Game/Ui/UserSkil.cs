/*
 * Holds the state of a serializable skill button: a cooldown driven through Time, a selection
 * highlight, and two animations. The class is not a MonoBehaviour, so it runs its coroutines on
 * GameUiController.Instance. Setting Time refreshes the remaining-seconds label. When the value
 * crosses RollbackTime in either direction, it starts one fade that dims or brightens the button's
 * active child Images. Select and Unselect toggle the Light image and play a squash-and-stretch
 * scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    [Serializable]
    public class UserSkil
    {
        public Transform Button;
        public Image Light;
        public Image SkilView;
        public Text TimeText;
        public float RollbackTime;
        private float _time;
        /// <summary>
        /// 1 means the button was last faded to bright and 0 means dimmed. A fade starts only when
        /// the state flips, not on every Time update. It starts as bright.
        /// </summary>
        private int _lastColor = 1;
        public float Time
        {
            get { return _time; }
            set
            {
                _time = value;
                // The remaining time is clamped to 0..RollbackTime. "##" rounds and prints nothing
                // for zero: with RollbackTime 5 and time 2.3 it shows "3", and once ready the
                // label is empty.
                TimeText.text = Mathf.Clamp((RollbackTime - _time), 0, RollbackTime).ToString("##");
                if (_time < RollbackTime)
                {
                    if (_lastColor == 0x1)
                    {
                        _lastColor = 0x0;
                        GameUiController.Instance.StartCoroutine(_Fade(_lastColor));

                    }
                }
                else if (_time >= RollbackTime)
                {
                    if (_lastColor == 0x0)
                    {
                        _lastColor = 0x1;
                        GameUiController.Instance.StartCoroutine(_Fade(_lastColor));
                    }
                }
            }
        }
        public bool IsSelect { get; set; }

        public bool IsCanSelect
        {
            get
            {
                // A skill can be picked only once the cooldown has fully elapsed.
                return (Time >= RollbackTime);
            }
        }

        public void Select()
        {
            if (IsSelect == true) return;

            IsSelect = true;
            Light.enabled = true;
            GameUiController.Instance.StartCoroutine(_ClickScale(Button));
        }
        //unselect skill
        public void Unselect()
        {
            if (IsSelect == false) return;
            IsSelect = false;
            Light.enabled = false;
            GameUiController.Instance.StartCoroutine(_ClickScale(Button));
        }

        private IEnumerator _Fade(int color)
        {
            // Passing false gathers only active Images. The list is captured once, when the fade
            // starts.
            var graphycs = Button.GetComponentsInChildren<Image>(false);
            // Color 0 fades from full brightness to 0.4 (dim). Color 1 fades from 0.4 back to 1.0.
            float startColor = color == 0x0 ? 1.0f : 0.4f;
            float endColor = color == 0x1 ? 1.0f : 0.4f;
            // Because the step is deltaTime times 10, the fade lasts about a tenth of a second.
            for (float time = 0; time < 1; time += UnityEngine.Time.deltaTime * 10)
            {
                var tint = Color.white * Mathf.Lerp(startColor, endColor, time);
                // Multiplying white by a factor also scales alpha, so alpha is reset to keep the
                // images opaque.
                tint.a = 1;
                for (int a = 0; a < graphycs.Length; a++)
                {
                    graphycs[a].color = tint;
                }
                yield return null;
            }
            {
                // The loop can end short of 1, so the exact end tint is applied afterwards.
                var tint = Color.white * endColor;
                tint.a = 1;
                for (int a = 0; a < graphycs.Length; a++)
                {
                    graphycs[a].color = tint;
                }
            }
        }

        private IEnumerator _ClickScale(Transform button)
        {
            var startScale = button.localScale;
            var scalePoints = new Vector3[]
            {
                new Vector3(0.8f,1.2f),
                new Vector3(1.1f,0.9f),
                new Vector3(1f,1f)
            };
            for (int a = 0; a < scalePoints.Length; a++)
            {
                // The keyframes are relative to the scale at the start, so a button already at 2x
                // squashes to 1.6x by 2.4x.
                scalePoints[a].Scale(startScale);
            }
            var i = 0;
            var fromScale = startScale;
            var time = 0f;
            var timescale = 7;
            // Each segment runs until its time reaches 1. timescale goes 7, 8, 9, so the three
            // segments last about 1/7, 1/8 and 1/9 of a second.
            while (i != scalePoints.Length)
            {
                time += UnityEngine.Time.deltaTime * timescale;
                button.localScale = Vector3.SlerpUnclamped(fromScale, scalePoints[i], time);
                if (time >= 1)
                {
                    time = 0;
                    fromScale = scalePoints[i];
                    i++;
                    timescale++;
                }
                yield return null;
            }
            // The animation ends by setting the scale to exactly one, not to the scale it started
            // with.
            button.localScale = Vector3.one;
        }
    }
}
