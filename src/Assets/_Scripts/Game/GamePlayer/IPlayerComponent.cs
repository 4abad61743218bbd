namespace Assets._Scripts.Game.GamePlayer
{
    /// <summary>
    /// A part of a unit that BasicPlayerController resets when the unit is taken from the pool and
    /// stops when it dies or the game ends.
    /// </summary>
    public interface IPlayerComponent
    {
        void Stop();
        void ResetComponent();
    }
}
