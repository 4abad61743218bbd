namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A skill that MergeAttack asks on every hit: an attacker's adds damage, a defender's
    /// (IsRezist) takes damage away.
    /// </summary>
    public interface IPassiveSkill : ISkill
    {
    }
}
