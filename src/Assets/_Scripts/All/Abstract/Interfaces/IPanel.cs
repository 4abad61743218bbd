namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// Marks a UI panel that can be shown and hidden; GameUiController keeps the open ones in a
    /// list.
    /// </summary>
    public interface IPanel
    {
    }
}
