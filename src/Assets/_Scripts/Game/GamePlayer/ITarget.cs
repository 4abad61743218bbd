namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// Something that can be damaged and aimed at; TargetSystem.Targets holds every registered one.
    /// </summary>
    public interface ITarget
    {
    }
}
