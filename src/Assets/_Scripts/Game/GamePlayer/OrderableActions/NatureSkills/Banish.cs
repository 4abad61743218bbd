/*
 * Freezes and disarms the first eligible enemy near the caster's target hex for the length of the
 * effect. IsCanInvoke, once off cooldown and in the battle area, collects up to ten enemies within
 * radius. Action starts the active phase and hands the first one that is neither a building nor a
 * hero to MergeAttack.SetSkillDamage. StartEffectTarget sets the victim's speed to 0; if it has an
 * AttackAction, it also blocks that action and adds two predicates. EndEffectTarget removes the
 * predicates, restores base speed and re-enables the attack.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    class Banish : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;
        [Range(0f, 100f)]
        public float speedReducePersent = 25;
        public float radius = 1100;

        private float _lastUseTime;

        private bool _isAnimate;
        private int _count;
        private readonly Target[] _targets = new Target[10];

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
            speedReducePersent /= 100f;
        }

        public override void ScaleStats(float coef)
        {
        }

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
                if (!IsInBattleArea)
                {
                    _lastUseTime += 1f;
                    return false;
                }
                _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, _targets);
                if (_count < 1)
                {
                    _lastUseTime += 1f;
                    return false;
                }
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

                    // Animator is tested as a Unity object, so a missing or destroyed one is
                    // skipped.
                    if (Animator)
                        Animator.SetBool(ActivationAnimationKey, _isAnimate);
                }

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
                // Scans for the first eligible target: [building, hero, soldier] stops at index 2.
                // If none qualifies, i ends at _count and the cast returns with its cooldown and
                // animation already started.
                int i = 0;
                for (; i < _count; i++)
                    if (!(_targets[i].IsBuilding || _targets[i].DefendData.Stats.IsHero))
                        break;

                if (i >= _count || _targets[i].IsBuilding || _targets[i].DefendData.Stats.IsHero) return;

                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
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
                return ObjectEffect.Banish;
            }
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Speed = 0;
            var attack = target.Target.GetComponent<AttackAction>();
            if (attack)
            {
                attack.IsCanInvoke = false;
                // TargetInInviz and AttackTargetInInviz are instance methods of this Banish. The
                // delegates built for them in EndEffectTarget therefore compare equal and remove
                // the same entries added here.
                target.TargetSystem.Matching.AddPredicate(TargetInInviz);
                target.Target.TargetingPredicates.Add(AttackTargetInInviz);
            }
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Speed = target.Stats.speed;
            var attack = target.Target.GetComponent<AttackAction>();
            if (attack)
            {
                attack.IsCanInvoke = true;
                target.TargetSystem.Matching.RemovePredicate(TargetInInviz);
                target.Target.TargetingPredicates.Remove(AttackTargetInInviz);
            }
        }

        private bool TargetInInviz(ITarget target)
        {
            return target.IsBuilding;
        }

        private bool AttackTargetInInviz(ITarget target)
        {
            return target.DefendData.Stats.AttackType == AttackType.Spells ||
                (target.DefendData.Stats.AttackType == AttackType.Magic && target.DefendData.Stats.MaxRange > ObjectStats.MeleeRange);
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
            // A last use far in the past lets the cooldown check pass right after a reset; with
            // RollbackTime 30 the bound is −70.
            _lastUseTime = -100f;
        }

        public void SysReinit(bool isController)
        {
        }

        public override void Activate()
        {
            _isAnimate = true;
            ActiveActivate();
        }
    }
}
