/*
 * Runs a unit's death as an orderable action. The action becomes invokable once the Target's hp is
 * zero or below, and it stays invokable while it is running. Action frees the unit's hex at its
 * move level, starts the death animation and reports the kill to Economic. With an Animator, a
 * coroutine lowers the unit to GroundLevel, waits 3 seconds, files a DeathCertificate and sinks
 * the unit further before raising ComplateEvent. Without an Animator, a Timer event calls
 * OnDeathEnd instead. Init must run first, because every later step uses the components and the
 * Economic it fetches.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Game.Ui;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    class DeathAction : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible
    {
        public int orger;
        public bool isContinuous;
        public string AttackAnimName;
        public float EndTime;
        public float GroundLevel;

        private Timer _timer;
        private Animator _animator;
        private Target _target;
        private ObjectStats _objectStats;

        private Economic _economic;

        public string AudioTag { get; private set; } = null;

        public int Order
        {
            get
            {
                return orger;
            }
            set
            {
                orger = value;
            }
        }

        /// <summary>
        /// Being invokable while running keeps an ongoing death from being dropped, even if hp
        /// changes in the meantime. The setter ignores its value.
        /// </summary>
        public bool IsCanInvoke
        {
            get
            {
                return IsContinuous || _target.Hp <= 0;
            }
            set
            {
            }
        }

        public bool IsContinuous
        {
            get;
            set;
        }

        public void Action()
        {
            // Later calls during the same death return here, so the hex is freed and the kill
            // reported once per death.
            if (IsContinuous)
            {
                return;
            }

            IsContinuous = true;
            // The level passed here is 1 for flying units and 0 otherwise, the same split
            // HexMoveAction uses for MoveLevel.
            _target.Hex.SetEmpty(_objectStats.IsFly ? 1 : 0);
            if (_animator != null)
                _animator.SetBool(AttackAnimName, true);
            // With no Animator no coroutine runs, so this timer event at EndTime is the only way
            // the death ends.
            if (_animator == null)
                _timer.AddTimeEvent(EndTime, OnDeathEnd, true);
            if (_animator != null)
                StartCoroutine(_GoUnderground());

            _economic.OnKill(_objectStats, _target);
        }

        /// <summary>
        /// Clears IsContinuous and raises ComplateEvent. IsCanInvoke still stays true while hp is
        /// zero or below.
        /// </summary>
        public void OnDeathEnd()
        {
            IsContinuous = false;
            if (_animator != null)
            {
                _animator.SetBool(AttackAnimName, false);
            }
            OnComplate();
        }

        /// <summary>
        /// Unlike OnDeathEnd, this does not raise ComplateEvent.
        /// </summary>
        public void Stop()
        {
            if (_animator != null)
            {
                _animator.SetBool(AttackAnimName, false);
            }
            IsContinuous = false;
        }

        public event Action<IOrderableAction> ComplateEvent;

        protected void OnComplate()
        {
            ComplateEvent?.Invoke(this);
        }

        public void ResetComponent()
        {
            // Rebind is skipped on an animator that is not initialized.
            if (_animator != null && _animator.isInitialized)
            {
                _animator.Rebind();
            }
            Stop();
        }

        public void SysReinit(bool isController)
        { }

        public void Init()
        {
            _objectStats = GetComponent<ObjectStats>();
            _animator = GetComponent<Animator>();
            _target = GetComponent<Target>();
            _timer = GetComponent<Timer>();

            _economic = GameUiController.Instance.Economic;
        }
        /// <summary>
        /// First phase: the unit moves toward GroundLevel at 4 units per second and stops within
        /// about 0.32 units, since the loop checks a squared distance of 0.1. For example, dropping
        /// from y 3.4 to 0 takes about 0.85 s.
        /// </summary>
        public IEnumerator _GoUnderground()
        {
            var target = new Vector3(transform.position.x, GroundLevel, transform.position.z);

            while ((transform.position - target).sqrMagnitude > 0.1f)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, 4 * Time.deltaTime);
                yield return null;
            }
            yield return new UnityEngine.WaitForSeconds(3);
            var os = GetComponent<ObjectStats>();
            // Only non-building, non-hero units that still have a hex get a certificate, holding
            // the time, hex index, object name and command.
            if (!os.IsBuilding && !os.IsHero && _target != null && _target.Hex != null)
            {
                RessurectionActions.RessurectionList.Add(new DeathCertificate()
                {
                    DeathTime = Time.time,
                    Position = _target.Hex.Index,
                    Name = name,
                    CommandId = _target.CommandId
                });
            }
            // Second phase: the unit sinks 5 units below its current height and stops once it is
            // within 1 unit of that point, so it actually travels about 4 units in roughly 1 s.
            target = new Vector3(transform.position.x, transform.position.y - 5, transform.position.z);
            while ((transform.position - target).sqrMagnitude > 1)
            {
                transform.position = Vector3.MoveTowards(transform.position, target, 4 * Time.deltaTime);
                yield return null;
            }
            // With an Animator, this is where completion is raised, because OnDeathEnd is never
            // scheduled in that case.
            OnComplate();
        }
    }
}
