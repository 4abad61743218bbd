/*
 * Sets its object's Target Hp to 0 a fixed time after each reset by scheduling the change on the
 * sibling Timer; Init must run first to find the Timer and Target.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.TimeActions
{
    [AddComponentMenu("PlayerObject/Naga/LifeTime")]
    class LifeTime : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public float lifeTime = 45;
        private Timer _timer;
        private Target _target;

        public void Stop()
        {}

        public void ResetComponent()
        {
            // Scheduled as ignorable, so Timer.Stop drops it instead of running it; each reset
            // adds another event.
            _timer.AddTimeEvent(lifeTime, () => { _target.Hp = 0; }, true);

        }

        public void SysReinit(bool isController)
        {
        }

        public void Init()
        {
            _timer = GetComponent<Timer>();
            _target = GetComponent<Target>();
        }
    }
}
