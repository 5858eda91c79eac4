/*
 * Names the camera tasks, from visualization and recording to record-date queries and face
 * recognition lists.
 */
namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Camera Task Type Enumeration
    /// </summary>
    public enum CameraTaskType
    {
        /// <summary>
        /// Values are implicit, so StartVisualization is 0 and GetFaceRecognitionList is 16;
        /// inserting a member shifts every later value.
        /// </summary>
        StartVisualization,
        StopVisualization,
        StartRecording,
        StopRecording,
        StartPlayback,
        StopPlayback,
        StartVideoPlayback,
        StopVideoPlayback,
        GetRecordFileList,
        StartLocalRecording,
        StopLocalRecording,
        StartLPRStream,
        StopLPRStream,
        GetDateListWithRecords,
        DateHasRecords,
        DateSpanHasRecords,
        GetFaceRecognitionList,
    }
}
