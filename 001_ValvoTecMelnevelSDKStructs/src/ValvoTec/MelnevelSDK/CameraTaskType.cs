namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// The members take implicit values 0, 1, 2 and so on in declaration order. Inserting or
    /// reordering members shifts every later value, so never do this while values are stored or
    /// exchanged.
    /// </summary>
    public enum CameraTaskType
    {
        /// <summary>
        /// 开始执行可视化
        /// </summary>
        StartVisualization,
        /// <summary>
        /// 停止执行可视化
        /// </summary>
        StopVisualization,
        /// <summary>
        /// 开始执行实时录制
        /// </summary>
        StartRecording,
        /// <summary>
        /// 停止执行实时录制
        /// </summary>
        StopRecording,
        /// <summary>
        /// 执行回放
        /// </summary>
        StartPlayback,
        /// <summary>
        /// 停止执行回放
        /// </summary>
        StopPlayback,
        /// <summary>
        /// These tasks follow the same Start/Stop pairing as the documented ones above.
        /// </summary>
        StartVideoPlayback,
        StopVideoPlayback,
        /// <summary>
        /// GetRecordFileList and GetDateListWithRecords are query tasks and have no Stop
        /// counterpart.
        /// </summary>
        GetRecordFileList,
        StartLocalRecording,
        StopLocalRecording,
        StartLPRStream,
        StopLPRStream,
        GetDateListWithRecords,
    }
}
