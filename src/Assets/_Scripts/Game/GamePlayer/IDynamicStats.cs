namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// Marks a skill whose stats are scaled by the "ScaleStats" message.
    /// </summary>
    public interface IDynamicStats
    {
    }
}
