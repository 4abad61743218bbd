/*
 * Fades a dimming overlay and single images in and out. Show makes RaycastCatcher block clicks and
 * fades MaskImage to ShowAlpha; Hide releases clicks and fades the overlay to zero.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	public class Mask : MonoBehaviour, IPanel {
		public Image MaskImage;
		public Image RaycastCatcher;
		public float ShowAlpha = 0.7f;

		public void Show() {
			RaycastCatcher.raycastTarget = true;
			StartCoroutine(_AlphaSet(ShowAlpha, MaskImage));
		}

		public void Hide() {
			RaycastCatcher.raycastTarget = false;
			StartCoroutine(_AlphaSet(0, MaskImage));
		}

		/// <summary>
		/// Lerps only alpha over about 0.1 s, since time grows by ten times deltaTime. It sets the
		/// exact target at the end, then runs onCompite.
		/// </summary>
		IEnumerator _AlphaSet(float alpha, Image image, Action onCompite = null) {
			float start = image.color.a;
			for (float time = 0; time < 1; time += Time.deltaTime * 10) {
				image.color = new Color(image.color.r, image.color.g, image.color.b, Mathf.Lerp(start, alpha, time));
				yield return null;
			}
			image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);

			if (onCompite != null)
				onCompite();
		}

		/// <summary>
		/// GetComponentsInChildren includes the image itself, so it and every child image are
		/// enabled before the fade from 0 to 1. HideImage disables them only after its fade to 0
		/// finishes.
		/// </summary>
		public void ShowImage(Image image) {
			var images = image.GetComponentsInChildren<Image>();

			foreach (var img in images) {
				img.enabled = true;
			}

			image.color = new Color(image.color.r, image.color.g, image.color.b, 0);

			StartCoroutine(_AlphaSet(1, image));
		}

		public void HideImage(Image image) {
			image.color = new Color(image.color.r, image.color.g, image.color.b, 1);

			StartCoroutine(_AlphaSet(0, image, () => {
				var images = image.GetComponentsInChildren<Image>();

				foreach (var img in images) {
					img.enabled = false;
				}
			}));
		}
	}
}
