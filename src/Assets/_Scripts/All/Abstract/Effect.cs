namespace Assets._Scripts.All.Abstract
{
    /// <summary>
    /// How a Panel moves in when shown.
    /// </summary>
    public enum Effect
    {
        None,
        Sortie
    }
}
