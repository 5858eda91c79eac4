namespace ValvoTec.Model.LiveEvents.Enums
{
    /// <summary>
    /// Values follow declaration order: CrossLine 0, CrossRegion 1, Motion 2.
    /// </summary>
    public enum DetectionEventType
    {
        CrossLine,
        CrossRegion,
        Motion
    }
}
