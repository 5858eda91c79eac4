namespace ValvoTec.Model.LiveEvents.Enums
{
    /// <summary>
    /// Unknown is first, so the default value is Unknown.
    /// </summary>
    public enum LiveEventsType
    {
        Unknown,
        HumanDetection,
        VehicleDetection,
        FaceRecognized,
        FaceUnrecognized,
        AccessControl
    }
}
