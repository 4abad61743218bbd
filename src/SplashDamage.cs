/*
 * Passive splash with no chance roll: on every hit it finds enemies around the defender and deals
 * each of them, except the defender, Percent of the hit's force through MergeAttack.GetDamage. The
 * damage uses the skill's own AttackType and Parametrs. It always activates and returns true, and
 * the incoming hit is left unchanged.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem; namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    using UnityEngine;

    [AddComponentMenu("PlayerObject/Skills/SplashDamage")]
    class SplashDamage : Skill, IPassiveSkill
    {
        public float Percent = 30;
        public float Radius;
        private readonly Target[] _targets = new Target[10];

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return false; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,float force, out float modify)
        {
            modify = 0;

            var count = attackData.TargetSystem.GetEnamyesInArea(defendData.Target.Hex.Index, Radius, _targets);

            for (var i = 0; i < count; i++)
            {
                var target = _targets[i];

                if (target == defendData.Target)
                    continue;

                // The reach check depends on the defender, not on the splash target. Around a
                // building defender, any living target is hit, even one the attacker could not
                // otherwise reach.
                if (!defendData.Stats.IsBuilding)
                {
                    if (target.Hp <= 0 || (!attackData.Stats.IsAirAttacker || !target.DefendData.Stats.IsFly) &&
                        (!attackData.Stats.IsGroundAttacker || target.DefendData.Stats.IsFly))
                        continue;
                }
                else if (target.Hp <= 0)
                    continue;

                // After Init, Percent is 0.3, so force 100 passes 30 to GetDamage for each target.
                target.Hp-=MergeAttack.GetDamage(force*Percent, this.AttackType, Parametrs, target.DefendData, AttackData);
            }

            Activate();
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.SplashDamage; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            Radius /= ObjectStats.RangeKof;
            // Divides in place, so Init must run exactly once.
            Percent/=100;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
