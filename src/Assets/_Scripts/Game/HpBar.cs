/*
 * Shows a target's health as a two-layer bar. HpLine jumps to the new health fraction at once, and
 * HpMask follows it after a short delay. RegistrateObject binds a target, resets both layers, lays
 * out separator marks and starts _Monitore. _Monitore polls health every frame, starts _Scale for
 * the trailing layer, and hides the bar on death and shows it again on revival. Init must run
 * first, because Fade restores the scale that Init records.
 */
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game
{
    public class HpBar : MonoBehaviour, IInitializable
    {
        public Transform HpMask;
		public Transform HpLine;
		public Sprite[] HpColors;
		public Sprite[] Talisman;
		public Transform SeparatorHolder;
		public TextMesh unit_level_mesh;
		public MeshRenderer level_meshRender;

		private SpriteRenderer[] _graphycs;
		private const float LeftSide = -0.176f;
        /// <summary>
        /// The 0.4 used for separator spacing equals RightSide minus LeftSide.
        /// </summary>
        private const float RightSide = 0.224f;		
        private static int Count;
		protected Coroutine _coroutineScale;
		private Vector3 _startScale;
		private GamePlayer.Target targetCach;

		public virtual ColorType Color
		{
			// Indexes HpColors by the enum value, so Red reads entry 0, and Green, Blue and
			// Friendly read entry 1.
			set { HpLine.GetComponent<SpriteRenderer>().sprite = HpColors[(int)value]; }
		}

		public virtual UserData.ColorType TalismanType
		{
			set { }
		}

		#region Interface
		public virtual void Init()
        {
            // Until Init runs this is zero, and Fade(true) would leave the bar invisible.
            _startScale = transform.localScale;
            Count++;
        }

		public virtual void RegistrateObject(GamePlayer.Target target)
		{
            targetCach = target;

			// hp reload start
			StopAllCoroutines();
			// StopAllCoroutines also ends a running _Scale, so the handle is cleared; a stale
			// handle would stop _Monitore from starting a new one.
			this._coroutineScale = null;
			StartCoroutine(this._Monitore(target));
			this.Fade(true);
            
			this.HpMask.localScale = this.HpLine.localScale = Vector3.one;

			// Adds one separator per 5 health over 200 from a base of 3: 200 health gives 3, 210
			// gives 5, and 225 or more is capped at 8.
			float separator = 3f + ((target.Hp - 200f) / 5f);

            if (separator > 8f)
                separator = 8f;

            // Splits the 0.4 width into separator + 1 gaps; with 3 separators step is 0.1 and they
            // land at -0.076, 0.024 and 0.124.
            var step = 0.4f / (separator + 1);

            // The float bound rounds up, so 3.4 activates four children; SeparatorHolder must hold
            // at least eight.
            for (int i = 0; i < separator; i++)
            {
                // configure separators
                Transform obj = SeparatorHolder.GetChild(i);
                obj.gameObject.SetActive(true);
                obj.localPosition = new Vector3(LeftSide + step + step * i, 0);
            }


			StartCoroutine(TargetInitWait());
		}

		System.Collections.IEnumerator TargetInitWait()
		{
            // Polled each frame because the target may finish initialising after registration.
            while(!targetCach.isInitComplete)
                yield return null;

            TalismanType = targetCach.TalismanType;
		}

		public void ResetStart()
        {
        }

        public void RotationUpdate()
        {
            transform.rotation = Quaternion.Euler(new Vector3(60, -135));
        }

		protected virtual void Fade(bool fade)
		{
			if (fade)
				this.transform.localScale = this._startScale;
			else
				this.transform.localScale = Vector3.zero;
		}
        #endregion
		
		protected virtual System.Collections.IEnumerator _Fade(float alpha)
		{
			// Starts from the opposite end, so fading to 1 begins at 0; speed 2 finishes in about
			// half a second.
			var startAlpha = Mathf.Abs(alpha - 1);
			var time = 0.0f;
			const int speed = 2;
			while (time < 1.0f)
			{
				time += Time.deltaTime * speed;

				var currentAlpha = Mathf.Lerp(startAlpha, alpha, time);

				for (int i = 0; i < this._graphycs.Length; i++)
					this._graphycs[i].color = new Color(this._graphycs[i].color.r, _graphycs[i].color.g, _graphycs[i].color.b, currentAlpha);

				yield return null;
			}
		}

		protected virtual System.Collections.IEnumerator _Scale()
		{
            yield return new WaitForSeconds(0.5f);

            const int speed = 2;
            float time = 0;
            float startScale = this.HpMask.localScale.x;
            // HpLine is reread every frame, so a further hit moves the goal mid-animation; Lerp
            // clamps once time * speed reaches 1.
            while (Mathf.Abs(this.HpLine.localScale.x - this.HpMask.localScale.x) > 0.01f)
            {
                time += Time.deltaTime;

                this.HpMask.localScale = new Vector3(Mathf.Lerp(startScale, this.HpLine.localScale.x, time * speed), 1, 1);

                yield return null;
            }

			this._coroutineScale = null;
		}

		protected virtual System.Collections.IEnumerator _Monitore(GamePlayer.Target target)
		{
			// The bar starts full, so a target registered below its maximum shows its health at once.
			var privHp = target.MaxHp;
            var fade = true;
			this.Fade(fade);
			while (true)
			{
				if (privHp != target.Hp)
				{
					// Negative health is clamped to 0: with MaxHp 200, 150 health gives a line
					// scale of 0.75 and -20 gives 0.
					privHp = target.Hp > 0 ? target.Hp : 0;
					
                    this.HpLine.localScale = new Vector3(privHp / target.MaxHp, 1, 1);

                    // Only one trailing animation runs at a time, and a running one already chases
                    // the new HpLine value.
                    if (this._coroutineScale == null)
					    this._coroutineScale = StartCoroutine(this._Scale());
				}
                this.RotationUpdate();
				yield return null;
				// Checked after the yield, and the fade flag keeps Fade from being called every
				// frame.
				if (target.Hp <= 0 && fade == true)
				{/// контроль смерти или оживления марионетки
					fade = false;
					this.Fade(fade);
				}
				if (target.Hp > 0 && fade == false)
				{
					fade = true;
					this.Fade(fade);
				}
			}
		}
		/// <summary>
		/// Indexes the bar's colours: 0 red, 1 green. The local player's side (Blue, Friendly)
		/// takes the green one, the other side (Enemy) the red one.
		/// </summary>
		public enum ColorType
		{
			Red, Green,
			Blue = Green, Friendly = Green, Enemy = Red
		}
	}
}
