namespace ValvoTec.Model.FaceRecognition
{
    /// <summary>
    /// An item of the playback timeline.
    /// </summary>
    public class TimelineDataType
    {
    }
}
