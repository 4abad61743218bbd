namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A skill whose effect EffectController raises on its user and its target.
    /// </summary>
    public interface ISkill
    {
    }
}
