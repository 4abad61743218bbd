/*
 * Heals targets of the owner's command on a fixed interval. Each Update waits until the
 * RollbackTime cooldown has passed. It then raises the Hp of every living target sharing the
 * owner's command, reports each heal through MergeAttack and calls Activate. The heal amounts are
 * the scaled properties set by ScaleStats, so they stay zero until it runs. SysReinit enables the
 * component only on the controlling side.
 */
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Naga
{
    [AddComponentMenu("PlayerObject/Naga/RestoreArea")]
    class RestoreArea : FightSystem.Skill, IPlayerComponent
    {
        private float _nextUseTime;
        public float UnitHill { get; set; }
        public float BuildingHill { get; set; }
        public float unitHill = 7.5f;
        public float buildingHill = 2.5f;

        public override ObjectEffect Effect => ObjectEffect.RestoreArea;

        public void Update()
        {
            if (_nextUseTime > Time.time) return;
            _nextUseTime = Time.time + RollbackTime;

            foreach (var target in TargetSystem.Targets)
            {
                // Only living targets of the owner's command are healed, and the owner itself is
                // among them.
                if (target.CommandId != AttackData.Target.CommandId || target.Hp <= 0) continue;

                target.Hp += target.DefendData.Stats.IsBuilding ? BuildingHill : UnitHill;
                // Caps Hp at the maximum: Hp 95 with max 100 and UnitHill 7.5 becomes 102.5, then
                // 100.
                target.Hp = (target.Hp > target.DefendData.Stats.Hp) ? target.DefendData.Stats.Hp : target.Hp;
                FightSystem.MergeAttack.SetSkillDamage(AttackData, target.DefendData, this);
            }
            Activate();
        }

        public override void Activate()
        {
            ActiveActivate();
        }

        public override void ScaleStats(float coef)
        {
            UnitHill = NetServices.CalculateCoeffDamage(unitHill, coef);
            BuildingHill = NetServices.CalculateCoeffDamage(buildingHill, coef);
        }

        public void Stop()
        {
            enabled = false;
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
