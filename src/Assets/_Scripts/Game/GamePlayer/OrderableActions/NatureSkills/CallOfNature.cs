/*
 * Fires once when its owner dies. IsCanInvoke is true only while the owner's Hp is 0 or less and
 * the skill is not locked. Action plays the explosion particles, stops and clears the wisp, and
 * hands every enemy within radius of the owner's hex, up to 20, to MergeAttack.SetSkillDamage. It
 * then locks itself. ResetComponent restarts the wisp and unlocks, so the skill is ready again for
 * the next death.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Nature/CallOfNature")]
    class CallOfNature : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;

        public ParticleSystem ps_effectExplosion;
        public ParticleSystem ps_bodyWisp;

        public float damage = 20;
        public float Damage { get; set; }
        public float radius = 450;

        private bool _isLock;

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
            AttackData.Attack = Damage;
        }

        public override void ScaleStats(float coef)
        {
            Damage = NetServices.CalculateCoeffDamage(damage, coef);
            AttackData.Attack = Damage;
        }

        private readonly Target[] _targets = new Target[20];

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
                return !_isLock && AttackData.Target.Hp <= 0;
            }
            set
            {

            }
        }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            ps_effectExplosion.Play(true);
            ps_bodyWisp.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            var count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, _targets);
            // There is no hero or building filter here; every enemy found is passed on.
            for (int i = 0; i < count; i++)
            {
                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
            }
            // Without this lock, IsCanInvoke would stay true on every later check while Hp remains
            // at or below 0.
            _isLock = true;
            Activate();
        }

        public void Stop()
        {

        }

        public override ObjectEffect Effect
        {
            get
            {
                return ObjectEffect.None;
            }
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
            ps_bodyWisp.Play(true);
            _isLock = false;
        }

        public void SysReinit(bool isController)
        {
        }

        public override void Activate()
        {
            ActiveActivate();
        }
    }
}
