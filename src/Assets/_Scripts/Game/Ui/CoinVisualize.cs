/*
 * Once the game starts, this shows the local command's coin count. The local command is 0 for the
 * main player and 1 otherwise, and Economic updates for the other command are ignored.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui {
	class CoinVisualize : MonoBehaviour, IInitializable {
		public Text CoinCountText;

		byte _commandId;
		
        public void Init() {
			NetServices.Instance.OnStartGame += () => {
				_commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);
				FindObjectOfType<Economic>().OnCoinCountUpdate += Economic_OnCoinCountUpdate;
			};
        }

		void Economic_OnCoinCountUpdate(byte commandId, float count) {
			if (_commandId != commandId)
				return;
			CoinCountText.text = count.ToString();
		}
    }
}
