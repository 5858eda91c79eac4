/*
 * Alarm kinds with explicit, contiguous values 0 to 29 in declaration order. AlarmLog stores one
 * in AlarmType, and VideoMotion 0 is the value an unset field holds. Related outcomes are separate
 * members, for example LPRAuthorized 14 and LPRUnauthorized 15.
 */
namespace ValvoTec.Model.Alarms
{
    public enum AlarmType
    {
        VideoMotion = 0,
        Masking = 1,
        VideoLoss = 2,
        FullDisk = 3,
        StorageFailure = 4,
        AlarmLocal = 5,
        LeftDetection = 6,
        TakenAwayDetection = 7,
        FaceDetection = 8,
        CrossLineDetection = 9,
        CrossRegionDetection = 10,
        SceneChange = 11,
        AudioMutationDetection = 12,
        TrafficJunction = 13,
        LPRAuthorized = 14,
        LPRUnauthorized = 15,
        MoveDetection = 16,
        FaceRecognition = 17,
        FaceRecognized = 18,
        FaceUnrecognized = 19,
        Agglomeration = 20,
        IvsCrossLineDetection = 21,
        IvsCrossRegionDetection = 22,
        SmartMotionDetect = 23,
        HumanTraitDetection = 24,
        StorageNotExist = 25,
        SystemOffline = 26,
        UrgencyCall = 27,
        InspectionLog = 28,
        UserEventLog = 29,
    }
}
