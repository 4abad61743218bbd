/*
 * Plays the pop-in and pop-out animations of health bars through two configured
 * ActionControllerDependency players; Awake sets Instance so bars can reach them.
 */
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.Game.Ui {
	public class HpBarsSettings : MonoBehaviour {
		public ActionControllerDependency Show;
        public ActionControllerDependency Hide;

		public static HpBarsSettings Instance;
		public Vector3 startLocalScale = new Vector3(1.7f, 0.32f, 1);

		void Awake() {
			Instance = this;
		}

		/// <summary>
		/// Grows the bar from zero to startLocalScale passed through Mask with the reciprocal of
		/// the parent's scale on each axis (parent scale 2 gives 0.5). It rises from one
		/// parent-y-scale unit below defaultPosition. HideBar uses the same values in reverse.
		/// </summary>
		public void ShowBar(Transform bar, Vector3 defaultPosition) {
			var dependincies = new ActionControllerDependency.Dependencies() {
				startScale = Vector3.zero,
				endScale = startLocalScale.Mask(1f / bar.parent.localScale.x, 1f / bar.parent.localScale.y, 1f / bar.parent.localScale.z),
				startPosition = defaultPosition - new Vector3(0, 1 * bar.parent.localScale.y, 0),
				endPosition = defaultPosition
			};
			Show.Play(bar, null, dependincies);
		}

		public void HideBar(Transform bar, Vector3 defaultPosition) {
			var dependincies = new ActionControllerDependency.Dependencies() {
				startScale = startLocalScale.Mask(1f / bar.parent.localScale.x, 1f / bar.parent.localScale.y, 1f / bar.parent.localScale.z),
				endScale = Vector3.zero,
				startPosition = defaultPosition,
				endPosition = defaultPosition - new Vector3(0, 1 * bar.parent.localScale.y, 0)
			};
			Hide.Play(bar, null, dependincies );
		}
	}
}
