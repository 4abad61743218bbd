/*
 * Swaps the visual stages of a destructible object as its Hp falls. At or below half its starting
 * Hp, it hides object_destroy_0 and shows object_destroy_1. At zero, it shows object_destroy_2 and
 * detaches it from the hierarchy. Changes arrive two ways: the action loop calls Action when
 * IsCanInvoke reports a pending stage, and OnHpSync runs when PlayerDataHandler syncs Hp. isHalfHp
 * and isDeathHp record which stages have fired, and ResetComponent clears them and restores the
 * intact look.
 */
using System;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.Sync;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    class StepDestroyAction : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible
    {
        public int orger;

        public GameObject object_destroy_0;
        public GameObject object_destroy_1;
        public GameObject object_destroy_2;
        private Target _target;
        /// <summary>
        /// Captured in Init and used as the reference for the half threshold. A start of 1000
        /// switches stages at 500 or below.
        /// </summary>
        private float startHp;

        private bool isHalfHp;
        private bool isDeathHp;

        public bool IsContinuous { get; set; }
        public string AudioTag { get; private set; }

        #region IOrderableAction

        public int Order { get { return orger; } set { orger = value; } }
        public bool IsCanInvoke
        {
            get
            {
                // && binds tighter than ||. This reads as: continuous, or at half and not yet
                // flagged, or dead and not yet flagged.
                return IsContinuous || _target.Hp <= startHp / 2f && !isHalfHp || _target.Hp <= 0 && !isDeathHp;

            }
            set
            {

            }
        }

        public void Init()
        {
            _target = GetComponent<Target>();
            var handler = GetComponent<PlayerDataHandler>();
            handler.RegistrateEvent(ObjectStateId.Hp, OnHpSync);
            startHp = _target.Hp;
        }

        public void Action()
        {
            // Action does nothing while IsContinuous is set.
            if (IsContinuous) return;
            if (_target.Hp <= 0f)
            {
                // The return skips the half-stage swap once the object is dead.
                isDeathHp = true;
                if (object_destroy_2 != null) object_destroy_2.SetActive(true);
                // A null parent keeps the wreck in place when this object moves or is reused.
                if (object_destroy_2 != null) object_destroy_2.transform.parent = null;
                return;
            }
            if (_target.Hp <= startHp / 2f)
            {
                isHalfHp = true;
                // Both objects are needed to swap. If either is missing, nothing is toggled, but
                // isHalfHp is still set.
                if (object_destroy_0 != null && object_destroy_1 != null)
                {
                    object_destroy_0.SetActive(false);
                    object_destroy_1.SetActive(true);
                }
            }
        }

        public void Stop()
        {
            IsContinuous = false;
        }

        public event Action<IOrderableAction> ComplateEvent;
        protected void OnComplate()
        {
            // Copies the delegate first, so a handler removed between the null check and the call
            // cannot cause a null invoke.
            var handler = ComplateEvent;
            if (handler != null) handler(this);
        }


        #endregion

        #region IPlayerComponent

        public void SysReinit(bool isController)
        {

        }

        /// <summary>
        /// A reused object starts whole again: both stages can trigger anew. The wreck stays
        /// where it was released.
        /// </summary>
        public void ResetComponent()
        {
            isHalfHp = isDeathHp = false;
            if (object_destroy_0 != null && object_destroy_1 != null)
            {
                object_destroy_0.SetActive(true);
                object_destroy_1.SetActive(false);
            }
            // Stop clears IsContinuous, so Action can run again.
            Stop();
        }

        #endregion

        /// <summary>
        /// The _hp argument is ignored in favor of _target.Hp. The death branch does not set
        /// isDeathHp, so IsCanInvoke can still report the death stage, and Action then repeats it.
        /// </summary>
        private void OnHpSync(float _hp)
        {
            if (_target.Hp <= 0f)
            {
                if (object_destroy_2 != null) object_destroy_2.SetActive(true);
                if (object_destroy_2 != null) object_destroy_2.transform.parent = null;
                return;
            }
            // The !isHalfHp guard stops repeated syncs below half from toggling the objects again.
            if (_target.Hp <= startHp / 2f && !isHalfHp)
            {
                isHalfHp = true;
                if (object_destroy_0 != null && object_destroy_1 != null)
                {
                    object_destroy_0.SetActive(false);
                    object_destroy_1.SetActive(true);
                }
            }
        }
    }
}
