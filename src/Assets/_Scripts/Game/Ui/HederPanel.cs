/*
 * Opponent info header. Init copies the player names and the opponent's level, wins and rating
 * from CrossSettings into the labels. Show and Hide slide the info box to y 85 or -125.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	[System.Serializable]
	public class HederPanel : IPanel, IInitializable {
		public Text PlayerName;
		public Text OpponentName;
		public Image PlayerBanner;
		public Image OpponentBanner;
		public RectTransform OpponrntInfo;
		public Text OpponentLevel;
		public Text OpponentWins;
		public Text OpponrntBattleRate;

		/// <summary>
		/// Set while a slide runs; Show and Hide return without touching IsOpen until the slide
		/// clears it.
		/// </summary>
		bool _isLock;

		public bool IsOpen {
			get;
			set;
		}

		public void Show() {
			if (_isLock)
				return;

			IsOpen = true;
			GameUiController.Instance.StartCoroutine(_PanelMove(85));
		}

		public void Hide() {
			if (_isLock)
				return;

			IsOpen = false;
			GameUiController.Instance.StartCoroutine(_PanelMove(-125));
		}

		/// <summary>
		/// Runs on GameUiController.Instance because this class isn't a MonoBehaviour. The slide
		/// lasts about 1/6 s, since time advances by six times deltaTime, then snaps exactly to
		/// endY.
		/// </summary>
		private IEnumerator _PanelMove(float endY) {
			_isLock = true;

			float startY = OpponrntInfo.anchoredPosition.y;

			for (float time = 0; time < 1f; time += Time.deltaTime * 6) {
				OpponrntInfo.anchoredPosition = new Vector2(OpponrntInfo.anchoredPosition.x, Mathf.Lerp(startY, endY, time));
				yield return null;
			}

			OpponrntInfo.anchoredPosition = new Vector2(OpponrntInfo.anchoredPosition.x, endY);
			_isLock = false;
		}

		public void Init() {
			PlayerName.text = CrossSettings.PlayerName;
			OpponentName.text = CrossSettings.OpponentName;
			OpponentLevel.text = "Level - " + CrossSettings.OpponentLevel;
			OpponentWins.text = "Wins - " + CrossSettings.OpponentWins;
			OpponrntBattleRate.text = "BR - " + CrossSettings.OpponrntBattleRate;
		}
	}
}
