/*
 * Shows one text sprite banner for ShowTime seconds, then hides it.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	public class PlayerActionTextPanel : UiPanel {
		[SerializeField]
		private Image _textImage;

		[SerializeField]
		private Sprite[] _texts;

		/// <summary>
		/// The values are indices into _texts, not declaration order; for example, Damage uses
		/// _texts[2].
		/// </summary>
		public enum Text {
			BattleStart = 1,
			Hill = 4,
			Damage = 2,
			BuffAttack = 3,
			BuffDefence = 0
		}

		public float ShowTime = 2f;

		private float _leftTime;
		private Coroutine _hider;
		
		public override void Init() {
			base.Init();
			// The panel starts fully transparent and lets clicks pass through.
			SetAlpha(0, AllGraphic);
			SetRaycastTarget(false, AllGraphic);
		}

		/// <summary>
		/// Each call resets the countdown, and a running _Hider is reused rather than started
		/// again, so repeated calls extend the display.
		/// </summary>
		public void Show(Text text) {
			_textImage.sprite = _texts[(int)text];
			_textImage.SetNativeSize();
			_leftTime = ShowTime;
			Show();

			if (_hider == null) {
				_hider = StartCoroutine(_Hider());
			}
		}

		private IEnumerator _Hider() {
			while (_leftTime > 0) {
				_leftTime -= Time.deltaTime;
				yield return null;
			}

			_hider = null;
			Hide();
		}
	}
}
