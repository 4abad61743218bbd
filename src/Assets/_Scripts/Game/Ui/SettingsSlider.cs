/*
 * Custom volume slider. Pointer down, drag and up map the pointer's screen x to a Value from 0 to
 * 1, which moves the knob, updates the percent label and fires OnValueChang.
 */
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace Assets._Scripts.Game.Ui {
    public class SettingsSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
		public RectTransform Arrea;
		public RectTransform Pointer;
		public Text Percent;
		public Slider.SliderEvent OnValueChang;

		float _minX, _maxX, _localMinX, _width;
		float _value;
		public float Value {
			get {
				return _value;
			}
			set {
				// Changes under 0.01 are dropped, event included, so setting 0 while _value is
				// still its initial 0 does nothing.
				if (System.Math.Abs(_value - value) < 0.01f)
					return;
				_value = value;
				OnValueChang.Invoke(value);
				Percent.text = value.ToString("##0%");
				Pointer.anchoredPosition = new Vector2(_localMinX + _value * _width, Pointer.anchoredPosition.y);
			}
		}

		/// <summary>
		/// The usable range is the track inset by the knob's radius at both ends, and it is
		/// measured again each time the object is enabled.
		/// </summary>
		private void OnEnable() {
			float radius = Pointer.rect.size.x / 2f;
			var corners = new Vector3[4];
			Arrea.GetWorldCorners(corners);
			_minX = corners[0].x + radius;
			_maxX = corners[3].x - radius;
			_width = _maxX - _minX;
			Arrea.GetLocalCorners(corners);
			_localMinX = corners[0].x + radius;
		}

		public void OnPointerDown(PointerEventData eventData) {
			CalculateValue(eventData.position.x);
		}

		public void OnPointerUp(PointerEventData eventData) {
			CalculateValue(eventData.position.x);
		}

		public void OnDrag(PointerEventData eventData) {
			CalculateValue(eventData.position.x);
		}

		/// <summary>
		/// Clamps x to the track, then takes the fraction. With _minX 100 and _maxX 300, x 250
		/// gives 0.75, which the label shows as 75%.
		/// </summary>
		void CalculateValue(float gloabalPos) {
			float pos = Mathf.Clamp(gloabalPos, _minX, _maxX);
			Value = (pos - _minX) / _width;
		}
	}
}
