/*
 * Passive chain splash. With a chance, Invoke collects enemies around the frozen target's hex and
 * starts a coroutine that hits them one after another, 0.1 seconds apart. Damage starts at
 * ChainLightingDamage, which ScaleStats derives from Damage, and shrinks by ReduceDamagePercent
 * after each struck target. The skill's own AttackData carries each value into
 * MergeAttack.SetSkillDamage. Init sizes the buffer from CountTarget and converts Radius to range
 * units.
 */
using System.Collections;
using Assets._Scripts;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.PassiveSkills;
using UnityEngine;

[AddComponentMenu("PlayerObject/Naga/PoisonSplesh")]
public class PoisonSplesh : Skill, IPassiveSkill
{
    [Range(0, 100)]
    public float percent;
    public float Radius;
    public int CountTarget;
    public float Damage;

    [Range(0, 100)] public float reduceDamagePercent = 0;

    /// <summary>
    /// Stays null until Init allocates it with CountTarget slots, so Init has to run before Invoke.
    /// </summary>
    private Target[] _targets;

    private float Percent
    {
        get { return percent / 100f; }
    }

    private float ReduceDamagePercent
    {
        get { return reduceDamagePercent / 100f; }
    }

    #region IPassiveSkill Members

    public bool IsRezist
    {
        get { return false; }
    }

    public float ChainLightingDamage { get; set; }

    public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
    {
        modify = 0;

        // Percent converts the 0–100 slider each time it is read, so Init does not divide it.
        if (Random.value > Percent)
            return false;

        var count = attackData.TargetSystem.GetEnamyesInArea(attackData.TargetSystem.FrozenTarget.Hex.Index, Radius, _targets);
        StartCoroutine(UseSkill(count));
        Activate();
        return true;
    }

    private IEnumerator UseSkill(int count)
    {
        var aditiveDamage = ChainLightingDamage;

        for (var i = 0; i < count; i++)
        {
            var tryTarget = _targets[i].DefendData.Target;
            // The defender itself is not skipped here, so it can be struck again by the chain.
            if (!_targets[i].IsBuilding)
            {
                if (tryTarget.Hp <= 0 ||
                    (!AttackData.Stats.IsAirAttacker || !_targets[i].DefendData.Stats.IsFly) &&
                    (!AttackData.Stats.IsGroundAttacker || _targets[i].DefendData.Stats.IsFly))
                    continue;
            }
            else if (tryTarget.Hp <= 0)
                continue;

            AttackData.Attack = aditiveDamage;
            MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
            // With reduceDamagePercent at its default 0, every target takes the same amount; at 25
            // with a start of 40, the hits are 40, 30, 22.5.
            aditiveDamage -= aditiveDamage * ReduceDamagePercent;
            yield return new WaitForSeconds(0.1f);
        }
    }

    #endregion

    public override void Init()
    {
        base.Init();
        _targets = new Target[CountTarget];
        Radius /= ObjectStats.RangeKof;
    }

    public override void ScaleStats(float coef)
    {
        ChainLightingDamage = NetServices.CalculateCoeffDamage(Damage, coef);
    }

    public override ObjectEffect Effect
    {
        get { return ObjectEffect.PoisonSplesh; }
    }

    public override void Activate()
    {
        PassiveAcrivate();
    }
}
