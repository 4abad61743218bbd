/*
 * On/off switch. Each pointer down flips Value, which fires OnValueChanged and moves the knob to
 * the matching end and color. The move is animated when the object is active in the hierarchy and
 * instant otherwise.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	public class SettingsToggle : MonoBehaviour, IPointerDownHandler {
		public RectTransform Arrea;
		public Image Pointer;
		public Color Disabled;
		public Color Enabled;

		public Toggle.ToggleEvent OnValueChanged;

		bool _value;
		public bool Value {
			get {
				return _value;
			}
			set {
				// Setting the current value does nothing. Since _value starts false, setting false
				// at startup neither fires the event nor places the knob.
				if (_value == value)
					return;
				_value = value;
				OnValueChanged.Invoke(_value);
				// Stops a running slide first, so two animations never fight over the knob.
				if (_coroutine != null)
					StopCoroutine(_coroutine);
				if (gameObject.activeInHierarchy) {
					_coroutine = StartCoroutine(_OnChangeValue());
				} else {
					// The knob rests 6 units plus half its width from an end. A track 100 wide and
					// a knob 20 wide give an offset of 16: targetX 34 when on and -34 when off.
					float offset = 6 + Pointer.rectTransform.sizeDelta.x / 2;
					float targetX = Value ? Arrea.sizeDelta.x / 2 - offset : -Arrea.sizeDelta.x / 2 + offset;
					Pointer.rectTransform.anchoredPosition = new Vector2(targetX, Pointer.rectTransform.anchoredPosition.y);
					Color targetColor = Value ? Enabled : Disabled;
					Pointer.color = targetColor;
				}
			}
		}

		Coroutine _coroutine;
		// The pointer's resting scale, taken before its first animation.
		Vector3 _pointerScale;
		

		public void OnPointerDown(PointerEventData eventData) {
			Value = !Value;
		}

		/// <summary>
		/// Slides and recolors over about 1/16 s, and the scale dips by up to 0.5 at the midpoint,
		/// then returns. It starts from the cached resting scale rather than the current one, so an
		/// animation cut off midway doesn't leave the knob smaller.
		/// </summary>
		IEnumerator _OnChangeValue() {
			float offset = 6 + Pointer.rectTransform.sizeDelta.x / 2;
			float targetX = Value ? Arrea.sizeDelta.x / 2 - offset : -Arrea.sizeDelta.x / 2 + offset;
			float startPos = Pointer.rectTransform.anchoredPosition.x;

			Color targetColor = Value ? Enabled : Disabled;
			Color startColor = Pointer.color;
			// A zero scale marks that the resting scale has not been taken yet.
			if (_pointerScale == Vector3.zero)
				_pointerScale = Pointer.transform.localScale;
			Vector3 startScale = _pointerScale;

			for (float time = 0; time < 1; time += Time.deltaTime * 16) {
				Pointer.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(startPos, targetX, time), Pointer.rectTransform.anchoredPosition.y);
				Pointer.transform.localScale = startScale - Vector3.one * (0.5f - Mathf.Abs(time - 0.5f));
				Pointer.color = Color.Lerp(startColor, targetColor, time);
				yield return null;
			}

			Pointer.rectTransform.anchoredPosition = new Vector2(targetX, Pointer.rectTransform.anchoredPosition.y);
			Pointer.color = targetColor;
			Pointer.transform.localScale = startScale;
			_coroutine = null;
		}
	}
}
