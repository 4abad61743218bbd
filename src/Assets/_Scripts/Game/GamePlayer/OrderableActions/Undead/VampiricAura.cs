/*
 * Runs as an orderable action. On invoke it applies itself to nearby friendly melee units, so
 * their strikes heal the striker by a fraction of the damage dealt. The first Action call starts a
 * continuous phase. It stamps the use time, sets the next allowed invoke to RollbackTime later,
 * and passes each qualifying friend to MergeAttack.SetSkillDamage. Later calls in that phase turn
 * off the animation after 0.2 seconds and call Stop once ActivateTime has passed.
 * StartEffectTarget and EndEffectTarget add and remove Vampiric on the friend's Strike event.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Undead
{
    [AddComponentMenu("PlayerObject/Undead/VampiricAura")]
    class VampiricAura : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        /// <summary>
        /// A static buffer shared by every instance. GetFriendsInArea fills it and returns a count,
        /// and only entries below that count are read.
        /// </summary>
        private static readonly Target[] Friends = new Target[40];

        public int order;
        public float radius = 900;
        public float percent = 30;
        /// <summary>
        /// The earliest Time.time at which a new activation may start.
        /// </summary>
        private float _invokeTime;
        /// <summary>
        /// The time of the last activation. It times both the animation cutoff and the active
        /// phase.
        /// </summary>
        private float _lastUseTime;
        private bool _isAnimate;

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        /// <summary>
        /// True while the active phase runs, so Action keeps being called until it times out.
        /// Otherwise true once the cooldown has passed and the unit is in the battle area. The
        /// setter ignores its value.
        /// </summary>
        public bool IsCanInvoke { get { return IsContinuous || (_invokeTime <= Time.time && IsInBattleArea); } set { } }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            if (IsContinuous)
            {
                // Example: with an activation at t=10 and an ActivateTime of 5, the animation flag
                // clears on the first call at or after 10.2, and Stop runs at or after 15.
                if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
                {
                    _isAnimate = false;
                    if (Animator)
                    {
                        Animator.SetBool(ActivationAnimationKey, _isAnimate);
                    }
                }
                if (_lastUseTime + ActivateTime <= Time.time) Stop();
                return;
            }
            IsContinuous = true;
            _lastUseTime = Time.time;
            _invokeTime = Time.time + RollbackTime;

            // The search is centred on this unit's own hex. Init has already scaled the radius by
            // RangeKof.
            var frendCount = AttackData.TargetSystem.GetFriendsInArea(AttackData.Target.Hex.Index, radius, Friends);
            for (int i = 0; i < frendCount; i++)
            {
                // Friends whose MaxRange exceeds melee range are skipped, so ranged units never
                // get the aura.
                if (Friends[i].DefendData.Stats.MaxRange > ObjectStats.MeleeRange) continue;
                MergeAttack.SetSkillDamage(AttackData, Friends[i].DefendData, this);
            }
            Activate();
        }

        public override void StartEffectTarget(FightSystem.ObjectData user, FightSystem.ObjectData target)
        {
            var attack = target.Target.GetComponent<AttackAction>();
            if (!attack) return;
            // Applies only to targets that have an AttackAction. Each call adds one more
            // subscription, so it must be matched by EndEffectTarget to avoid stacked heals.
            attack.AttackData.Strike += Vampiric;
        }

        public override void EndEffectTarget(FightSystem.ObjectData user, FightSystem.ObjectData target)
        {
            var attack = target.Target.GetComponent<AttackAction>();
            if (!attack) return;
            attack.AttackData.Strike -= Vampiric;
        }

        private void Vampiric(float damage, AttackData attacker)
        {
            if (attacker.Target.Hp <= 0) return;
            // With percent 30 turned into 0.3, a 50-damage strike heals 15, clamped to Stats.Hp.
            // An attacker at 0 Hp or below is skipped, so a strike never revives it.
            attacker.Target.Hp = Mathf.Clamp(attacker.Target.Hp + damage * percent, 0, attacker.Stats.Hp);
        }

        #region IOrderableAction

        public event Action<IOrderableAction> ComplateEvent;

        /// <summary>
        /// Ends the active phase but leaves _invokeTime alone, so the cooldown still counts from
        /// the activation.
        /// </summary>
        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
            if (Animator)
            {
                Animator.SetBool(ActivationAnimationKey, _isAnimate);
            }
        }

        #endregion

        #region IPlayerComponent Interface

        public void ResetComponent()
        {

        }

        public void SysReinit(bool isController)
        {

        }

        #endregion

        public override void Init()
        {
            // Both conversions run before base.Init and divide in place: radius by
            // ObjectStats.RangeKof, and percent 30 into 0.3. Running Init again would divide them
            // again.
            radius /= ObjectStats.RangeKof;
            percent /= 100f;
            base.Init();
        }

        public override void ScaleStats(float coef)
        {

        }

        public override ObjectEffect Effect { get { return ObjectEffect.VampiricAura; } }
        public override void Activate()
        {
            // Sets the flag that Action later clears after 0.2 seconds.
            _isAnimate = true;
            ActiveActivate();
        }
    }
}
