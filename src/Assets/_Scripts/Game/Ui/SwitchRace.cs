/*
 * After waiting one frame, keeps the object active only if its RaceType matches the local player's
 * race.
 */
using System.Collections;
using Assets._Scripts.All;
using UnityEngine;

namespace Assets._Scripts.Game.Ui {
	class SwitchRace : MonoBehaviour {
		public UserData.RaceType RaceType;

		IEnumerator Start() {
			yield return null;
			gameObject.SetActive(RaceType == CrossSettings.BattleSettings.Player.Race);
		}
	}
}
