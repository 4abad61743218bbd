namespace GameStatisticData
{
    /// <summary>
    /// The kind of statistic that a StatiParametr keeps in PlayerPrefs under "SP_" and the kind's
    /// name. Nothing names a kind yet.
    /// </summary>
    public enum GSDType
    {
    }
}
