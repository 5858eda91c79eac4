namespace ValvoTec.Core.Enums
{
    /// <summary>
    /// All covers both DevicePlayBack and ExternalServerService.
    /// </summary>
    public enum TimelineType
    {
        DevicePlayBack,
        ExternalServerService,
        All,
        RecordFile,
        Object
    }
}
