/*
 * Periodically weakens enemy damage around the hex of the target system's Current unit. Update is
 * enabled by SysReinit only when this client controls the object, and it runs once per
 * RollbackTime. Each run gathers enemies within radius into a shared buffer and applies the effect
 * through MergeAttack.SetSkillDamage to each one that is not a building or hero and has stats and
 * an effect controller. StartEffectTarget cuts current minimum and maximum damage by a fraction of
 * the base values, and EndEffectTarget adds the same amounts back.
 */
using System;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.TimeActions
{
    [AddComponentMenu("PlayerObject/Naga/AttackReduceAura")]
    public class AttackReduceAura : Skill, IPlayerComponent
    {
        float _nextUseTime;

        public float attackReducePercent = 20;

        public float radius = 120f;

        private ObjectEffect _effect = ObjectEffect.AttackReduceAura;

        static readonly Target[] Targets = new Target[10];

        public void ResetComponent()
        {
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;
        }

        void Update()
        {
            if (_nextUseTime > Time.time)
                return;

            // The next pulse is scheduled before the scan: with a RollbackTime of 3, a pulse at
            // time 10 blocks the next one until 13.
            _nextUseTime = Time.time + RollbackTime;

            int countEnamy = AttackData.TargetSystem.GetEnamyesInArea(AttackData.TargetSystem.Current.Hex.Index, radius, Targets);
            for (int i = 0; i < countEnamy; i++)
            {
                if (Targets[i].IsBuilding || Targets[i].DefendData.Stats == null || Targets[i].DefendData.Stats.IsHero || !Targets[i].DefendData.EffectController)
                    continue;
                MergeAttack.SetSkillDamage(AttackData, Targets[i].DefendData, this);
            }

            Activate();
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            // The cut is based on the base minDamage, not the current value: 20 becomes 0.2 after
            // Init, so a base of 50 subtracts 10, and the result is clamped to 0..10000.
            target.Stats.MinDamage = Mathf.Clamp(target.Stats.MinDamage - target.Stats.minDamage * attackReducePercent,0,10000);
            target.Stats.MaxDamage = Mathf.Clamp(target.Stats.MaxDamage - target.Stats.maxDamage * attackReducePercent, 0, 10000);
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.MinDamage = target.Stats.MinDamage + target.Stats.minDamage * attackReducePercent;
            target.Stats.MaxDamage = target.Stats.MaxDamage + target.Stats.maxDamage * attackReducePercent;
        }

        public void Stop()
        {
        }

        public override ObjectEffect Effect
        {
            get { return _effect; }
        }

        public override void Activate()
        {
        }

        public override void Init()
        {
            enabled = false;
        base.Init();
            radius /= ObjectStats.RangeKof;
            // Init converts the percent to a fraction in place, so it must run only once per
            // instance.
            attackReducePercent /= 100;
        }

        public override void ScaleStats(float coef)
        {
        }
    }
}
