/*
 * Damages and slows enemies around its owner. On the main player only, Update waits for the
 * RollbackTime cooldown, calls Activate, then queries enemies within aoeRadius. It applies
 * AoeDamagePerSecond to them through MergeAttack, skipping heroes and halving the damage for
 * buildings. StartEffectTarget and EndEffectTarget lower and restore a target's Speed by a fixed
 * fraction of its speed. Init turns the percent into a fraction and the radius into range units,
 * and the damage stays zero until ScaleStats runs.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.HexPathfinding;

using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.TimeActions
{
    class CycloneAura : Skill, IPlayerComponent
    {
        private float _nextUseTime;

        public override ObjectEffect Effect => ObjectEffect.CycloneAura;

        [Range(0, 100)]
        private float speedReducePersent = 25;
        public float AoeDamagePerSecond { get; set; }

        public float aoeDamagePerSecond = 20;

        public float aoeRadius = 250;

        private readonly Target[] _targets = new Target[14];
        private bool _isAnimate;
        private int _count;

        public override void Init()
        {
            base.Init();

            aoeRadius /= ObjectStats.RangeKof;

            // 25 becomes 0.25, the fraction both effect methods use.
            speedReducePersent /= 100;
        }

        public override void ScaleStats(float coef)
        {
            AoeDamagePerSecond = NetServices.CalculateCoeffDamage(aoeDamagePerSecond, coef);
        }

        public void Update()
        {
            if (!NetServices.Instance.IsMainPlayer) return;

            if (_nextUseTime > Time.time) return;
            _nextUseTime = Time.time + RollbackTime;

            Activate();

            _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, aoeRadius, _targets);
            for (int i = 0; i < _count; i++)
            {
                if (_targets[i].DefendData.Stats.IsHero) continue;
                // AttackData is shared, so Attack is rewritten for each target before the call: 20
                // for units and 10 for buildings with the default value.
                AttackData.Attack = _targets[i].IsBuilding ? AoeDamagePerSecond / 2 : AoeDamagePerSecond;
                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
            }
        }


        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            // With speed 4 and fraction 0.25 this takes 1 off Speed, never below 0 or above speed;
            // EndEffectTarget adds the same 1 back under the same clamp.
            target.Stats.Speed = Mathf.Clamp(target.Stats.Speed - target.Stats.speed * speedReducePersent, 0, target.Stats.speed);
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Speed = Mathf.Clamp(target.Stats.Speed + target.Stats.speed * speedReducePersent, 0, target.Stats.speed);
        }

        public void Stop()
        {
            enabled = false;
        }

        public void ResetComponent()
        {
            // A time in the past makes the next Update fire at once.
            _nextUseTime = -100;
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;
        }

        public override void Activate()
        { }
    }
}
