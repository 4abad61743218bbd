/*
 * Replays a remote unit's attack locally from the synced TargetId and IsAttack states.
 * OnTargetIdSync finds the target through NetServices, freezes it in the attack's target system
 * and picks a reach factor. OnAttackSync then queues one attack cycle on the Timer: animation,
 * damage and end callbacks, a projectile for ranged attacks, and a repeat through AttackAgein. The
 * cycle keeps running until a false flag arrives. A building beyond reach is retried every half
 * second instead. SetAttackVisibility reads _syncTarget, so a TargetId must arrive before the
 * first IsAttack true.
 */
using UnityEngine;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.OrderableActions;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    using AddComponentMenu = UnityEngine.AddComponentMenu;

    [AddComponentMenu("PlayerObject/Sync/ObjectAttackSync")]

    class ObjectAttackSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        private RangedAttackAction _rangedAttack;
        private RangedAttackActionWithEmitEffect _rangedAttackWithEffect;
        private AttackAction _attackAction;
        private Timer _timer;
        private Target _syncTarget;
        private Target _privSyncTarget;
        private ObjectStats _stats;
        private float _maxDistance;
        private float _distanceCoef;

        private bool _isAttack;

        private Coroutine _rotate;

        public void Stop()
        {
        }

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        public void Init()
        {
            _attackAction = GetComponent<AttackAction>();
            _timer = GetComponent<Timer>();
            _rangedAttack = _attackAction as RangedAttackAction;
            _rangedAttackWithEffect = _attackAction as RangedAttackActionWithEmitEffect;
            PlayerDataHandler playerDataHandler = GetComponent<PlayerDataHandler>();
            playerDataHandler.RegistrateEvent(ObjectStateId.IsAttack, OnAttackSync);
            playerDataHandler.RegistrateEvent(ObjectStateId.TargetId, OnTargetIdSync);
            _stats = GetComponent<ObjectStats>();
            _maxDistance = _stats.MaxRange;
            // Ranged units (MaxRange above MeleeRange) get a factor of 1.2 and melee units 2.2.
            // For example, a range of 10 gives a reach of 12.
            _distanceCoef = _stats.MaxRange > ObjectStats.MeleeRange ? 1.2f : 2.2f;

            // The range tracks stat changes, but the factor is recomputed only when the next
            // target id arrives.
            _stats.OnMaxRangeChanged += (float value) => { _maxDistance = value; };
        }

        private void OnTargetIdSync(int targetId)
        {
            _syncTarget = NetServices.Instance.GetDataHandler(targetId).GetComponent<Target>();

            _distanceCoef = _stats.MaxRange > ObjectStats.MeleeRange ? 1.2f : 2.2f;

            _attackAction.AttackData.TargetSystem.FrozenTarget = _syncTarget;

            // A ranged unit attacking a building with a radial grid uses a factor of the grid
            // radius plus 1. For example, radius 3 gives 4, for a reach of MaxRange × 4. Other
            // buildings keep 1.2.
            if (_syncTarget.IsBuilding && _stats.MaxRange > ObjectStats.MeleeRange)
            {
                UnitGrid grid = _syncTarget.GetComponent<UnitGrid>();

                if (grid == null)
                {
                    return;
                }

                if (grid.IsRadial)
                {
                    _distanceCoef = grid.Radius + 1;
                }
            }
        }

        private void OnAttackSync(bool isAttack)
        {
            SetAttackVisibility(isAttack);
        }

        public virtual void SetAttackVisibility(bool isAttack)
        {
            _isAttack = isAttack;

            if (isAttack)
            {
                if (_syncTarget.GetComponent<ObjectStats>().isBuilding)
                {
                    // Squared distances are compared so no square root is needed. For example,
                    // range 5 and factor 1.2 give a limit of 6, or 36 squared, and a building 7
                    // away (49) is retried.
                    if ((_syncTarget.transform.position - transform.position).sqrMagnitude > Mathf.Pow(_maxDistance * _distanceCoef, 2))
                    {
                        // The building is checked again in 0.5 s, and no animation or damage is
                        // queued this time.
                        _timer.AddTimeEvent(0.5f, AttackAgein, true);
                        return;
                    }
                }

                // The target is captured here so that the projectiles and turning in this cycle
                // aim at it, even if a new TargetId arrives before they fire.
                _privSyncTarget = _syncTarget;

                LookAtTarget();

                if (_attackAction.Animator)
                    _attackAction.Animator.SetBool(_attackAction.AttackAnimName, true);

                if (_attackAction.Animator)
                    _attackAction.Animator.speed = _attackAction.AnimatorSpeed;

                _timer.AddTimeEvent(_attackAction.TimeToDamage, _attackAction.OnAttack, true);
                _timer.AddTimeEvent(_attackAction.AttackTime, _attackAction.OnAttackEnd, true);


                if (_rangedAttack != null)
                {
                    // The projectile is taken from the attack's pool at damage time. It is placed
                    // at the unit plus ShelOffset and faces the unit's direction.
                    _timer.AddTimeEvent(_attackAction.TimeToDamage, () =>
                    {
                        Shell newShell = _rangedAttack.GetFreeObject();
                        newShell.transform.position = transform.position + _rangedAttack.ShelOffset;
                        newShell.transform.rotation = transform.rotation;

                        newShell.Move(_privSyncTarget, null);
                    }, true);
                }
                else if (_rangedAttackWithEffect != null)
                {
                    _timer.AddTimeEvent(_attackAction.TimeToDamage, () =>
                    {
                        Shell newShell = _rangedAttackWithEffect.GetFreeObject();
                        newShell.transform.position = transform.position + _rangedAttackWithEffect.ShelOffset;
                        newShell.transform.rotation = transform.rotation;

                        newShell.Move(_privSyncTarget, null);
                    }, true);
                }

                // The next cycle is queued after AttackTime, so cycles chain one after another
                // until the attack stops.
                _timer.AddTimeEvent(_attackAction.AttackTime, AttackAgein, true);
            }
            else
            {
                // Stopping ends the attack and removes only the pending repeat from the timer.
                _attackAction.OnAttackEnd();
                _timer.RemoveTimeEvent(AttackAgein);
            }
        }

        protected void AttackAgein()
        {
            SetAttackVisibility(true);
        }

        protected void LookAtTarget()
        {
            // Turning happens only when the attack asks for it, and only one turning coroutine
            // runs at a time.
            if (!_attackAction.IsRotateToTarget || _rotate != null)
            {
                return;
            }

            _rotate = StartCoroutine(_LookAtTarget());
        }

        System.Collections.IEnumerator _LookAtTarget()
        {
            // Each frame during an attack, the unit turns toward the captured target. Clearing
            // _rotate afterwards lets the next attack start a new coroutine.
            while (_isAttack)
            {
                while (_isAttack)
                {
                    yield return null;
                    // A factor of deltaTime × 8 turns about 13% of the remaining angle per frame
                    // at 60 fps. Zeroing the x and z angles keeps the turn to yaw only.
                    transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(_privSyncTarget.transform.position - transform.position), Time.deltaTime * 8);
                    transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                }
            }
            _rotate = null;
        }
    }
}
