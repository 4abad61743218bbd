/*
 * Holds a battle point amount and mirrors the command id of the Target on the same object. Init
 * copies the current id and then subscribes, so later changes keep CommandId in step.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer;

namespace Assets._Scripts.Game
{
    internal class BattlePointHolder : UnityEngine.MonoBehaviour, IInitializable
    {
        [UnityEngine.HideInInspector]
        public float BattlePointCount = 100;
        [UnityEngine.HideInInspector]
        public byte CommandId;

        public void Init()
        {
            var target = GetComponent<Target>();
            Target_CommandChange(target.CommandId);
            target.CommandChange += Target_CommandChange;
        }

        private void Target_CommandChange(byte id)
        {
            CommandId = id;
        }
    }
}
