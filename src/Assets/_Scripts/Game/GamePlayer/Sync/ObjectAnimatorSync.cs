/*
 * Drives the object's Animator from synced states: speed, attack and death variants, and the death
 * flag. Init registers four handlers on PlayerDataHandler and looks up an optional DeathAction.
 * The Animator is fetched on first use and cached.
 */
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    using AddComponentMenu = UnityEngine.AddComponentMenu;

    [AddComponentMenu("PlayerObject/Sync/ObjectAnimatorSync")]

    class ObjectAnimatorSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        private bool _firstTake;
        private Animator _animator;
        private DeathAction _deathAction;

        private void OnEnable()
        {
            _firstTake = true;
        }

        private Animator Animator
        {
            get
            {
                // This looks up the Animator on first access and caches it in _animator.
                return _animator ?? (_animator = GetComponent<Animator>());
            }
        }

        public void Stop()
        {
        }
        
        public void ResetComponent()
        {
            _firstTake = true;
        }
        
        public void SysReinit(bool isController)
        {
        }
        
        public void Init()
        {
            PlayerDataHandler PlayerDataHandler = GetComponent<PlayerDataHandler>();
            PlayerDataHandler.RegistrateEvent(ObjectStateId.Speed, OnSpeedSync);
            PlayerDataHandler.RegistrateEvent(ObjectStateId.IsDeath, OnDeathSync);
            PlayerDataHandler.RegistrateEvent(ObjectStateId.AttackType, OnAttackTypeSync);
            PlayerDataHandler.RegistrateEvent(ObjectStateId.DeathType, OnDeathTypeSync);
            _deathAction = GetComponent<DeathAction>();
        }

        private void OnDeathTypeSync(float typr)
        {
            Animator.SetFloat("DeathType", typr);
        }

        private void OnAttackTypeSync(float type)
        {
            Animator.SetFloat("AttackType", type);
        }

        private void OnDeathSync(bool isDeath)
        {
            if (isDeath)
            {
                Animator.SetBool("Death", true);

                // The Animator access just above has already filled _animator when an Animator
                // exists, so the sinking coroutine starts only when both components are present.
                if (_deathAction != null && _animator != null)
                {
                    StartCoroutine(_deathAction._GoUnderground());
                }
            }
            else
            {
                if (_deathAction != null)
                {
                    // On revival, every coroutine on this component is stopped, including the
                    // sinking one. Rebind then returns the Animator to its default state.
                    StopAllCoroutines();
                }
                Animator.Rebind();
            }
        }

        private void OnSpeedSync(float speed)
        {
            Animator.SetFloat("Speed", speed);
        }
    }
}
