/*
 * Slows a cluster of enemies centred on one enemy near the caster. IsCanInvoke, when idle and off
 * cooldown, looks for an enemy within searchRadiys of the user's target hex and stores it in
 * _targetCenter. Action then gathers up to 20 enemies within attackRadius of that enemy's hex. It
 * hands each non-hero, non-building one to MergeAttack.SetSkillDamage and starts the active phase,
 * which a later Action ends after ActivateTime. Damage comes from ScaleStats and is copied into
 * AttackData.Attack.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Naga
{

    [AddComponentMenu("PlayerObject/Naga/Earthquake")]
    class Earthquake : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;
        public float searchRadiys;
        public float attackRadius;

        public float damage;
        public float Damage { get; set; }

        [Range(0f, 100f)]
        public float slowPercent = 50f;

        private float _lastUseTime;

        private bool _isAnimate;

        public override ObjectEffect Effect { get { return ObjectEffect.Earthquake; } }

        public int Order { get { return order; } set { } }

        private readonly Target[] _targetCenter = new Target[1];
        private readonly Target[] _targets = new Target[20];

        public bool IsCanInvoke
        {
            get
            {
                if (IsContinuous == false &&
                    (_lastUseTime + RollbackTime > Time.time || !IsInBattleArea)) return false;
                else if (IsContinuous == true) return true;
                int count = AttackData.TargetSystem.GetEnamyesInArea((AttackData.Target.Hex.Index),
                    searchRadiys, _targetCenter);
                if (count < 1)
                {
                    // A failed search moves _lastUseTime a second later, so repeated misses bring
                    // the cooldown check back into force.
                    _lastUseTime += 1f;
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
                int count = AttackData.TargetSystem.GetEnamyesInArea(_targetCenter[UnityEngine.Random.Range(0, _targetCenter.Length)].Hex.Index,
                    attackRadius, _targets);

                for (int i = 0; i < count; i++)
                {
                    if (_targets[i].DefendData.Stats.IsHero || _targets[i].IsBuilding) continue;
                    MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
                }

                _lastUseTime = Time.time;
                IsContinuous = true;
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
            // Converts the inspector percent to a fraction, so 50 becomes 0.5. Init divides these
            // fields in place, so running it twice would shrink them again.
            slowPercent /= 100f;
            attackRadius /= ObjectStats.RangeKof;

            AttackData.Attack = Damage;
        }

        public override void ScaleStats(float coef)
        {
            Damage = NetServices.CalculateCoeffDamage(damage, coef);
            AttackData.Attack = Damage;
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
            // Subtracts slowPercent of the base speed (lowercase speed) from the current Speed.
            // Base 4 at 0.5 gives 4 − 2 = 2, and a second overlapping slow reaches 0, where the
            // clamp below stops it.
            target.Stats.Speed -= target.Stats.speed * slowPercent;
            if (target.Stats.Speed < 0)
            {
                target.Stats.Speed = 0;
            }
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            // Restores the base speed outright instead of adding the slow back, so any other
            // change to Speed is cleared too.
            target.Stats.Speed = target.Stats.speed;
        }
    }
}
