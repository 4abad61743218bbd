using System;
using System.Collections;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.All
{
    /// <summary>
    /// A UI panel shown and hidden by fading all its graphics in about a tenth of a second. A
    /// hidden panel's graphics ignore raycasts, and the panel is inactive once its fade ends. Init
    /// must run before the first Show or Hide.
    /// </summary>
    public abstract class UiPanel : MonoBehaviour, IPanel
    {
        public event Action OnShowComplate;
        public event Action OnHideComplate;

        protected Graphic[] AllGraphic;

        private Coroutine _fade;

        public RectTransform PanelTransform
        {
            get { return (RectTransform)transform; }
        }

        public virtual void Init()
        {
            AllGraphic = GetComponentsInChildren<Graphic>(true);
        }

        /// <summary>
        /// Input is caught from the moment Show is called; OnShowComplate is raised once the fade
        /// ends.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            SetRaycastTarget(true, AllGraphic);
            Fade(1);
        }

        public virtual void Hide()
        {
            SetRaycastTarget(false, AllGraphic);
            if (gameObject.activeInHierarchy)
            {
                Fade(0);
            }
        }

        protected void SetAlpha(float alpha, Graphic[] graphics)
        {
            foreach (var graphic in graphics)
            {
                var color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }

        protected void SetRaycastTarget(bool value, Graphic[] graphics)
        {
            foreach (var graphic in graphics)
            {
                graphic.raycastTarget = value;
            }
        }

        /// <summary>
        /// A new fade replaces the running one, so a Hide during a Show ends hidden.
        /// </summary>
        private void Fade(float alpha)
        {
            if (_fade != null)
            {
                StopCoroutine(_fade);
            }
            _fade = StartCoroutine(_Fade(alpha));
        }

        private IEnumerator _Fade(float alpha)
        {
            var start = AllGraphic.Length > 0 ? AllGraphic[0].color.a : alpha;
            for (float time = 0; time < 1; time += Time.deltaTime * 10)
            {
                SetAlpha(Mathf.Lerp(start, alpha, time), AllGraphic);
                yield return null;
            }
            SetAlpha(alpha, AllGraphic);
            _fade = null;

            var complete = alpha > 0 ? OnShowComplate : OnHideComplate;
            if (complete != null)
            {
                complete();
            }
            if (alpha <= 0)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
