/*
 * Shows the local player's battle point count in a UI text. It subscribes only once the game start
 * event fires, because only then is the side known. The main player is command 0 and the other
 * player is 1, and updates for the other command are ignored.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Game.Ui
{
    internal class BattlePointVisualize : MonoBehaviour, IInitializable
    {
        public Text BattlePointText;

        private byte _commandId;

        public void Init()
        {
            NetServices.Instance.OnStartGame += () =>
            {
                _commandId = (byte)(NetServices.Instance.IsMainPlayer ? 0 : 1);
                FindObjectOfType<Economic>().OnBattlePointUpdate += Economic_OnBattlePointUpdate;
            };
        }

        private void Economic_OnBattlePointUpdate(byte commandId, float count)
        {
            if (_commandId != commandId) return;

            BattlePointText.text = count.ToString();
        }
    }
}
