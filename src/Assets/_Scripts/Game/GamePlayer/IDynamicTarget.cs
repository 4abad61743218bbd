namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A target that moves, as opposed to a building.
    /// </summary>
    public interface IDynamicTarget : ITarget
    {
        bool IsFly { get; }
    }
}
