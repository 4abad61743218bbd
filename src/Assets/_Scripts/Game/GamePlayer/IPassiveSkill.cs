using Assets._Scripts.Game.GamePlayer.FightSystem;

namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A skill that MergeAttack asks on every hit: an attacker's adds damage, a defender's
    /// (IsRezist) takes damage away.
    /// </summary>
    public interface IPassiveSkill : ISkill
    {
        bool IsRezist { get; }
        bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify);
    }
}
