namespace ValvoTec.Model
{
    /// <summary>
    /// Recorded file kind. Numbers differ from VideoType for the same names.
    /// </summary>
    public enum RecordFileType
    {
        Regular = 0,
        Alarm = 1,
        MotionDetection = 2,
        IVS = 3,
        POS = 4,
        SmartSearch = 5,
    }
}
