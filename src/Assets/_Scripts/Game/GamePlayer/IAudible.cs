namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// Marks something that plays a sound by its audio tag.
    /// </summary>
    public interface IAudible
    {
    }
}
