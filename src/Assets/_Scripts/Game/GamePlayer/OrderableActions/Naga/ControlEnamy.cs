/*
 * Switches one nearby enemy unit to the other team. Reading IsCanInvoke while idle searches up to
 * five enemies around the user's target hex. It keeps the indices of those that are neither
 * buildings nor heroes. Action then picks one of them at random, hands it to
 * MergeAttack.SetSkillDamage and starts the active phase, which later Action calls end after
 * ActivateTime. A successful IsCanInvoke read must therefore come just before the starting Action
 * call.
 */
using System;
using System.Collections.Generic;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Naga
{

    [AddComponentMenu("PlayerObject/Naga/ControlEnamy")]
    class ControlEnamy : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;

        public float searchRadiys;

        private float _lastUseTime;

        private bool _isAnimate;

        public override ObjectEffect Effect { get { return ObjectEffect.ControlEnamy; } }

        public int Order { get { return order; } set { } }

        readonly Target[] _targets = new Target[5];
        private int _count = 0;
        private int _index = 0;
        List<int> candidateToControl = new List<int>();

        public bool IsCanInvoke
        {
            get
            {
                if (IsContinuous == false &&
                    (_lastUseTime + RollbackTime > Time.time || !IsInBattleArea)) return false;
                else if (IsContinuous == true) return true;
                _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, searchRadiys, _targets);
                if (_count < 1)
                {
                    // An empty search moves _lastUseTime a second later. After a few misses the
                    // cooldown check holds again, and searches settle to about one per second.
                    _lastUseTime += 1f;
                    return false;
                }

                candidateToControl.Clear();

                _index = -1;
                for (int i = 0; i < _count; i++)
                {
                    if (_targets[i].IsBuilding || _targets[i].DefendData.Stats.IsHero)
                    {
                        continue;
                    }
                    candidateToControl.Add(i);
                    _index = i;
                }

                if (_index < 0)
                {
                    return false;
                }

                return true;
            }
            set { }
        }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            if (IsContinuous)
            {
                if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
                {
                    _isAnimate = false;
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

                // Random.Range on ints excludes its upper bound. With candidates {0, 2} it yields
                // 0 or 1, which picks _targets[0] or _targets[2]. The list is cleared afterwards,
                // so the next cast needs a fresh IsCanInvoke read.
                MergeAttack.SetSkillDamage(AttackData, _targets[candidateToControl[UnityEngine.Random.Range(0, candidateToControl.Count)]].DefendData, this);
                candidateToControl.Clear();
                Activate();
            }
        }

        public override void Activate()
        {
            ActiveActivate();
            _isAnimate = true;
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
        }

        public override void Init()
        {
            base.Init();
            searchRadiys /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            if (target.Stats.IsHero || target.Stats.isBuilding)
            {
                return;
            }

            // Toggles the team: 0 becomes 1, and any other value becomes 0. EndEffectTarget is
            // empty, so the switch is not undone when the effect ends.
            target.Target.CommandId = (byte)(target.Target.CommandId == 0 ? 1 : 0);

            target.Target.GetComponent<BasicPlayerController>().ReinitPlayer();
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
        }
    }
}
