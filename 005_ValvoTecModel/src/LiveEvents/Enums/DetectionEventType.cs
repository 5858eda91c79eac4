namespace ValvoTec.Model.LiveEvents.Enums
{
    /// <summary>
    /// Values follow declaration order: Crossing 0, CrossRegion 1, SmartMotionDetection 2.
    /// </summary>
    public enum DetectionEventType
    {
        Crossing,
        CrossRegion,
        SmartMotionDetection
    }
}
