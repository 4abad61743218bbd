namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// A component that GameController.GameEnable pauses and resumes itself instead of having its
    /// colliders switched off.
    /// </summary>
    public interface IPauseble
    {
        void Pause();
        void Restore();
    }
}
