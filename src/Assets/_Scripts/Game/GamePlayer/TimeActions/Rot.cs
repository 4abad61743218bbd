/*
 * Damages every enemy within radius of the owner once per RollbackTime, passing the shared
 * AttackData through MergeAttack for each; the static buffer is refilled on every tick. Init
 * copies Damage into AttackData.Attack, and that value is zero if ScaleStats has not run yet.
 * SysReinit enables the component only on the controlling side.
 */
using Assets._Scripts.All;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.TimeActions
{
    [AddComponentMenu("PlayerObject/Undead/Rot")]
    class Rot : Skill, IPlayerComponent
    {
        private float _nextUseTime;

        public override ObjectEffect Effect => ObjectEffect.Rot;

        public float Damage { get; set; }
        public float damage = 8;
        public float radius = 250;

        /// <summary>
        /// Shared by every instance; only the count the query returns is read.
        /// </summary>
        private static readonly Target[] Overlaped = new Target[26];

        public void Update()
        {
            if (_nextUseTime > Time.time) return;
            _nextUseTime = Time.time + RollbackTime;

            var count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, Overlaped);
            for (var i = 0; i < count; i++)
            {
                FightSystem.MergeAttack.SetSkillDamage(AttackData, Overlaped[i].DefendData, this);
            }
            Activate();
        }

        public override void Activate()
        {}
        public void Stop()
        {
            enabled = false;
        }

        public override void Init()
        {
            base.Init();
            AttackData.Attack = Damage;
            radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
            Damage = NetServices.CalculateCoeffDamage(damage, coef);
            // Damage holds the scaled base, and AttackData.Attack is computed from Damage with the
            // same coefficient.
            AttackData.Attack = NetServices.CalculateCoeffDamage(Damage, coef);
        }

        public void ResetComponent()
        {
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;
        }

    }
}
