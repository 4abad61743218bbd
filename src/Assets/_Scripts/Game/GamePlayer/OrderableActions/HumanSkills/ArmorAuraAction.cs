/*
 * Periodically grants a defence buff to friendly units around the hex of the target system's
 * Current unit. Update is enabled by SysReinit only when this client controls the object, and it
 * runs once per RollbackTime. Each run collects friends within radius into a shared buffer and
 * passes each one that has stats and an effect controller to MergeAttack.SetSkillDamage, then also
 * passes the DefendData reached through AttackData.Target. StartEffectTarget adds defenceIncrease
 * and EndEffectTarget removes the same amount.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills
{
    [AddComponentMenu("PlayerObject/Skills/ArmorAura")]
    class ArmorAuraAction : Skill, IPlayerComponent
    {
        float _nextUseTime;

        public float defenceIncrease = 6;

        public float radius = 2;

        private ObjectEffect _effect = ObjectEffect.ArmorAura;

        /// <summary>
        /// Shared by every instance; only the first count entries returned by GetFriendsInArea are
        /// valid for the current tick.
        /// </summary>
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

            _nextUseTime = Time.time + RollbackTime;

            int friendCount = AttackData.TargetSystem.GetFriendsInArea(AttackData.TargetSystem.Current.Hex.Index, radius, Targets);
            for (int i = 0; i < friendCount; i++)
            {
                if (Targets[i].DefendData.Stats == null || !Targets[i].DefendData.EffectController)
                    continue;
                MergeAttack.SetSkillDamage(AttackData, Targets[i].DefendData, this);
            }
            MergeAttack.SetSkillDamage(AttackData, AttackData.Target.DefendData, this);

            Activate();
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Defence += defenceIncrease;
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Defence -= defenceIncrease;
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
            // Init divides radius in place, so it must run once per instance; with a RangeKof of
            // 2, the default 2 becomes 1.
            radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
        }
    }
}
