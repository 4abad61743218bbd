/*
 * Draws the health bar through one shader material instead of sprite transforms. _Progress holds
 * the current health fraction, _FollowProgress a value that trails it, and _Separator the width of
 * one segment. It follows HpBar's registration flow but starts hidden; the first health change
 * makes _Scale show it through HpBarsSettings. For buildings, _Monitore hides it again after five
 * seconds without change. Init must run before Color or RegistrateObject, since both use the
 * material it fetches.
 */
using UnityEngine;

namespace Assets._Scripts.Game
{
    using Ui;

    public class HpBarQuad : HpBar
    {
        #region fileds

        /// <summary>
        /// Indexed by ColorType like HpBar's sprites, 0 red and 1 green; _colorsObodok supplies the
        /// matching _ColorBgPodlojka colour.
        /// </summary>
        private Color32[] _colors = { new Color32(242, 63, 1, 1), new Color32(121, 238, 57, 1) };
        private Color32[] _colorsObodok = { new Color32(59, 27, 28, 1), new Color32(39, 89, 38, 1) };
        private Renderer _renderer;
        private Material _material;
        private float _progress;
        private float _follow;
        private bool _isVisible;
        private Vector3 _startPosition;
        private static bool _isIntFilds;
        private static int _followProgressId;
        private static int _progressId;
        private static int _separatorId;
        private static int _obodokId;

        /// <summary>
        /// The property IDs are static and shared by every bar, so this guard looks them up once.
        /// </summary>
        private static void InitFilds()
        {
            if (_isIntFilds)
                return;
            _isIntFilds = true;
            _followProgressId = Shader.PropertyToID("_FollowProgress");
            _progressId = Shader.PropertyToID("_Progress");
            _separatorId = Shader.PropertyToID("_Separator");
            _obodokId = Shader.PropertyToID("_ColorBgPodlojka");
        }

        #endregion
        public override ColorType Color { set {
                _material.color = _colors[(int)value];
                _material.SetColor(_obodokId, _colorsObodok[(int)value]);
            } }

        public override UserData.ColorType TalismanType { set { } }

        public override void Init()
        {
            InitFilds();
            _renderer = GetComponent<Renderer>();
            // Renderer.material gives this renderer its own material instance, so each bar's
            // shader values stay separate.
            _material = _renderer.material;
            _startPosition = transform.localPosition;
        }
        
        public override void RegistrateObject(GamePlayer.Target target)
        {
            StopAllCoroutines();
            // Cleared because StopAllCoroutines ended any running _Scale; a stale handle would
            // block every later animation.
            _coroutineScale = null;
            StartCoroutine(_Monitore(target));
            // Both values start at 1, so a freshly registered bar shows no damage.
            _progress = 1;
            _follow = 1;
            _material.SetFloat(_followProgressId, _follow);
            _material.SetFloat(_progressId, _progress);

            float separator = 3f + ((target.Hp - 200f) / 5f);
            if (separator > 8f)
                separator = 8f;
            // At 185 health or less the bar is one whole segment.
            if (separator < 1f)
                separator = 1f;

            // The shader receives one segment's width: 200 health gives 3 segments and 1/3, and
            // 225 or more is capped at 8 and 0.125.
            _material.SetFloat(_separatorId, 1 / separator);
                        // The bar starts hidden at zero scale and appears only when _Scale first
                        // runs after a health change.
                        _isVisible = false;
            if(!_isVisible)
                this.transform.localScale = Vector3.zero;
        }

        /// <summary>
        /// Toggles the renderer rather than the scale, leaving size and position to HpBarsSettings.
        /// </summary>
        protected override void Fade(bool fade) => 
            _renderer.enabled = fade;

        protected override System.Collections.IEnumerator _Scale()
        {
            // The first animation after registration or a timed hide brings the bar back before
            // the delay starts.
            if (!_isVisible)
            {
                _isVisible = true;
                HpBarsSettings.Instance.ShowBar(transform, _startPosition);
            }
		
            yield return new WaitForSeconds(0.5f);

            // Speed 1.5 moves _follow from its start value to _progress in about two thirds of a
            // second after the pause.
            const float speed = 1.5f;
            float time = 0;
            float startScale = _follow;
            while (Mathf.Abs(_progress - _follow) > 0.01f)
            {
                time += Time.deltaTime;
                _follow = Mathf.Lerp(startScale, _progress, time * speed);
                _material.SetFloat(_followProgressId, _follow);
                yield return null;
            }

            _coroutineScale = null;
        }

        protected override System.Collections.IEnumerator _Monitore(GamePlayer.Target target)
        {
            // Waits a second so the target has set up its health; the bar starts full, so health
            // already below the maximum shows at once.
            yield return new WaitForSeconds(1);
            var privHp = target.MaxHp;
            var fade = true;
            Fade(fade);

            // Seconds since the last health change while a building's bar is visible.
            float time = 0;
            while (true)
            {
                if (_isVisible && target.IsBuilding)
                {
                    time += Time.deltaTime;
                    // After five seconds without change, a building's bar hides; the next change
                    // shows it again through _Scale.
                    if (time > 5)
                    {
                        _isVisible = false;
                        HpBarsSettings.Instance.HideBar(transform, _startPosition);
                    }
                }

                if (privHp != target.Hp)
                {
                    // Any health change restarts the building's hide countdown.
                    time = 0;
                    privHp = target.Hp;
                    // Unlike HpBar, privHp keeps negative health and only the fraction is clamped:
                    // -20 of 200 gives -0.1, which is stored as 0.
                    _progress = privHp / target.MaxHp;
                    if (_progress < 0)
                        _progress = 0;
                    _material.SetFloat(_progressId, _progress);

                    // A running animation already reads _progress every frame, so only one is
                    // started.
                    if (_coroutineScale == null)
                        _coroutineScale = StartCoroutine(_Scale());
                }

                // Rotation is refreshed only while the bar is shown.
                if (_isVisible)
                    RotationUpdate();

                // These death and revival checks run before the yield, in the same frame that the
                // change is seen.
                if (target.Hp <= 0 && fade)
                {/// контроль смерти или оживления марионетки
                    fade = false;
                    Fade(fade);
                }

                if (target.Hp > 0 && !fade)
                {
                    fade = true;
                    Fade(fade);
                }

                yield return null;
            }
        }
    }
}
