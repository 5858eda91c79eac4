namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Device Task Type Enumeration
    /// </summary>
    public enum DeviceTaskType
    {
        /// <summary>
        /// Implicit values 0 to 3 follow declaration order; reordering changes them.
        /// </summary>
        GetConfiguration,
        SetConfiguration,
        StopTask,
        GenericTask
    }
}
