/*
 * Carrier objects passed through the fight code. ObjectData gathers a unit's target, effect
 * controller, target system, stats and passive skills; AttackData adds the attack value, type,
 * parameters and a Strike event, and DefendData adds a Beat event. Each On method raises its event
 * only when it has subscribers.
 */
using System;

namespace Assets._Scripts.Game.GamePlayer.FightSystem
{
    public class ObjectData
    {
        public Target Target;
        public EffectController EffectController;
        public TargetSystem TargetSystem;
        public ObjectStats Stats;
        public IPassiveSkill[] Skills;
    }

    public class AttackData : ObjectData
    {
        public float Attack;
        public event Action<float,AttackData> Strike;
        public AttackType AttackType;
        public AttackParametr[] Parametrs;

        public void OnStrike(float damage, AttackData attacker)
        {
            if (Strike != null)
                Strike(damage, attacker);
        }
    }

    public class DefendData : ObjectData
    {
        public event Action<float,DefendData> Beat;
        public void OnBeat(float damage, DefendData defender)
        {
            if (Beat != null)
                Beat(damage, defender);
        }
    }
}
