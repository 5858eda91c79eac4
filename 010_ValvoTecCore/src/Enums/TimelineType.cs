namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// All covers both Local and External.
    /// </summary>
    public enum TimelineType
    {
        Local,
        External,
        All
    }
}
