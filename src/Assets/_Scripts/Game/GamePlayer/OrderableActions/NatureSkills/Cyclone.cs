/*
 * Places a cyclone object on an enemy's hex and applies the skill to that object rather than to
 * the enemy. IsCanInvoke, once off cooldown and in the battle area, gathers every non-building
 * unit of another CommandId from TargetSystem.Targets, at any distance. It stores the element
 * returned by Some in _targets[0]. The starting Action reads that slot, so the check must come
 * first. Action gets an object named objectName from NetServices.Instance.GetFreeObject with the
 * caster's CommandId at that hex, and hands its DefendData to MergeAttack.SetSkillDamage.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.All;
using UnityEngine;
using System.Linq;
using System;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Nature/Cyclone")]
    class Cyclone : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;

        public string objectName = "Cyclone";

        private float _lastUseTime;

        private bool _isAnimate;
        private int _count;

        private readonly Target[] _targets = new Target[1];

        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        public bool IsCanInvoke
        {
            get
            {
                if (IsContinuous == false &&
                    _lastUseTime + RollbackTime > Time.time)
                    return false;
                else if (IsContinuous == true) return true;
                else if (!IsInBattleArea)
                {
                    _lastUseTime += 1f;
                    return false;
                }
                // Heroes pass this filter; only buildings and the caster's own team are excluded.
                // The array is rebuilt on each check.
                var targets = TargetSystem.Targets.Where(t => !t.IsBuilding && t.CommandId != AttackData.Target.CommandId).ToArray();
                if (targets.Length < 1)
                {
                    // An empty result adds a second to _lastUseTime, which throttles later checks
                    // once the cooldown bound catches up.
                    _lastUseTime += 1f;
                    return false;
                }
                _targets[0] = (Target)targets.Some();

                return true;
            }
            set
            {

            }
        }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            if (IsContinuous)
            {
                if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
                {
                    _isAnimate = false;

                    if (Animator)
                        Animator.SetBool(ActivationAnimationKey, _isAnimate);
                }

                // The active phase ends ActivateTime after the cast, while the animation flag
                // drops after 0.2 s.
                if (_lastUseTime + ActivateTime <= Time.time)
                {
                    Stop();
                }
            }
            else
            {
                _lastUseTime = Time.time;
                IsContinuous = true;
                Activate();

                var cyclone = NetServices.Instance.GetFreeObject(objectName, AttackData.Target.CommandId, _targets[0].Hex.Index, Quaternion.identity, false);

                MergeAttack.SetSkillDamage(AttackData, cyclone.GetComponent<Target>().DefendData, this);
            }
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;

            if (Animator)
                Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }

        public override ObjectEffect Effect
        {
            get
            {
                return ObjectEffect.Cyclone;
            }
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        public override void Activate()
        {
            _isAnimate = true;
            ActiveActivate();
        }

        public override void ScaleStats(float coef)
        {
        }
    }
}
