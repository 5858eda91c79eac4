namespace ValvoTec.Model.Alarms
{
    /// <summary>
    /// Alarm kinds. Values are stored in alarm logs, so never renumber; append new kinds at the
    /// end.
    /// </summary>
    public enum AlarmType
    {
        MotionDetection = 0,
        Masking = 1,
        VideoLost = 2,
        FullDisk = 3,
        DiskError = 4,
        ExternalAlarm = 5,
        LeftDetection = 6,
        TakenAwayDetection = 7,
        FaceDetection = 8,
        CrossLineDetection = 9,
        CrossRegionDetection = 10,
        CameraMoved = 11,
        AudioDetection = 12,
        LPR = 13,
        LPRWhitelist = 14,
        LPRBlacklist = 15,
        MoveDetection = 16,
        FaceRecognition = 17,
        FaceRecognitionInLibrary = 18,
        FaceNotRecognized = 19,
        Agglomeration = 20,
        IVSCrosslineDetection = 21,
        IVSCrossregionDetection = 22,
        SmartMotionDetection = 23,
        HumanTrait = 24,
        NoDisk = 25,
        DeviceOffiline = 26,
    }
}
