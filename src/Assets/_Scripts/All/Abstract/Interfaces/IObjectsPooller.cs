namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// Marks a component that keeps a pool of reusable T objects; nothing uses a pool through
    /// this interface.
    /// </summary>
    public interface IObjectsPooller<T>
    {
    }
}
