namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// All is the last member, so it is 3 and not zero.
    /// </summary>
    public enum IvsTrigger
    {
        Alarm,
        LiveEvents,
        LPR,
        All
    }
}
