namespace Assets._Scripts.All.Abstract.Interfaces
{
    /// <summary>
    /// Marks a component set up by the "Init" message that BroadcastMessage sends; nothing calls
    /// Init through this interface.
    /// </summary>
    public interface IInitializable
    {
    }
}
