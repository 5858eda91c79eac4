namespace ValvoTec.Model.LiveEvents.Enums
{
    /// <summary>
    /// All is first, so the default value is All.
    /// </summary>
    public enum LiveEventsType
    {
        All,
        PeopleDetection,
        VehicleDetection,
        FaceRecognized,
        FaceUnrecognized,
        AccessControl,
        ObjectDetectionStart,
        ObjectDetectionEnd
    }
}
