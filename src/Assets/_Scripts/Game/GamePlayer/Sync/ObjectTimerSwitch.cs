/*
 * Ties the object's Timer to its networked death state. Init subscribes to IsDeath on
 * PlayerDataHandler and resets the timer once; afterwards a death stops the timer and a revival
 * resets it. The component itself is enabled only on copies this client does not control.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    /// <summary>
    /// Запускает и останавливает таймер в зависимости от состояния объекта
    /// </summary>
    [AddComponentMenu("PlayerObject/Sync/ObjectTimerSwitch")]
    [RequireComponent(typeof(Timer))]
    class ObjectTimerSwitch : MonoBehaviour, IPlayerComponent, IInitializable
    {
        private Timer _timer;

        public void Init()
        {
            _timer = GetComponent<Timer>();
            var playerDataHandler = GetComponent<PlayerDataHandler>();

            // Регистрация событий состояний
            playerDataHandler.RegistrateEvent(ObjectStateId.IsDeath, new System.Action<bool>(OnDeathSync));
            _timer.ResetComponent();
        }

        private void OnDeathSync(bool isDeath)
        {
            // A revival restarts the timer through ResetComponent rather than resuming it.
            if (isDeath) _timer.Stop();
            else _timer.ResetComponent();
        }

        public void Stop()
        {
        }

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
            enabled = !isController;
        }
    }
}
