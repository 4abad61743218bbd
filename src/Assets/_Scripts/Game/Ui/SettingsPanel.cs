/*
 * Settings window. Open loads the saved music and sound levels into the sliders, and Hide writes
 * them back before closing. Surrender reports the local command (0 if main, else 1) as the loser
 * and marks analytics as skipped; LightFinish reports the other command as the loser.
 */
using UnityEngine;

namespace Assets._Scripts.Game.Ui {
	public class SettingsPanel : MonoBehaviour {
		public SettingsSlider Music;
		public SettingsSlider Sounds;

		public void OnSurrenderedBtn_Click() {
			byte playerId = 0;
			if (!NetServices.Instance.IsMainPlayer) {
				playerId = 1;
			}

			AnalitycsBattle.Instance.SetLevelPlayState( AnalitycsBattle.LevelPlayState.Skip );

			NetServices.Instance.OnCommandLoose(playerId);
			Hide();
		}

		public void Open() {
			gameObject.SetActive(true);
			Music.Value = Save.Instance.Music;
			Sounds.Value = Save.Instance.Sound;
		}

		public void Hide() {
			Save.Instance.Music = Music.Value;
			Save.Instance.Sound = Sounds.Value;
			gameObject.SetActive(false);
		}

		public void LightFinish() {
			byte loserId = 0;
			if (NetServices.Instance.IsMainPlayer)
				loserId = 1;
			NetServices.Instance.OnCommandLoose(loserId);
			Hide();
		}
	}
}
