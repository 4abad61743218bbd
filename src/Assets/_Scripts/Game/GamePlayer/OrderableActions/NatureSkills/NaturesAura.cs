/*
 * Heals friends around the owner once per RollbackTime. Update fills a shared buffer from
 * GetFriendsInArea around the owner's hex and skips dead targets and the owner. It reports each
 * remaining target through MergeAttack and adds HpPerSecond, clamped to the target's max Hp. Init
 * converts radius to range units and leaves the component disabled until ResetComponent or
 * SysReinit enables it on the controlling side.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Skills/NaturesAura")]
    class NaturesAura : FightSystem.Skill, IPlayerComponent
    {
        public float radius;
        public float hpPerSecond;
        public float HpPerSecond { get; set; }

        private float _invokeTime;

        /// <summary>
        /// Shared by every instance; each Update refills it and reads only the count the query
        /// returns.
        /// </summary>
        private static readonly Target[] Friends = new Target[20];

        private void Update()
        {
            if (_invokeTime > Time.time) return;
            _invokeTime = Time.time + RollbackTime;
            
            var count = AttackData.TargetSystem.GetFriendsInArea(AttackData.Target.Hex.Index, radius, Friends);
            for (int i = 0; i < count; i++)
            {
                if (Friends[i].Hp <= 0) continue;
                if (Friends[i] == AttackData.Target) continue;

                FightSystem.MergeAttack.SetSkillDamage(AttackData, Friends[i].DefendData, this);
                // Clamped to the range 0 to max: Hp 98 of 100 plus 5 gives 100.
                Friends[i].Hp = Mathf.Clamp(Friends[i].Hp + HpPerSecond, 0, Friends[i].DefendData.Stats.Hp);
            }
            Activate();
        }

        public void Stop()
        {
            enabled = false;
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public void SysReinit(bool isController)
        {
            enabled = isController;
        }

        public override void Init()
        {
            // Divided before base.Init, so radius is already in range units when later area
            // queries use it.
            radius /= ObjectStats.RangeKof;
            base.Init();
            enabled = false;
        }

        public override void ScaleStats(float coef)
        {
            HpPerSecond = NetServices.CalculateCoeffDamage(hpPerSecond, coef);
        }

        public override ObjectEffect Effect => ObjectEffect.NaturesAura;

        public override void Activate()
        {}
    }
}
