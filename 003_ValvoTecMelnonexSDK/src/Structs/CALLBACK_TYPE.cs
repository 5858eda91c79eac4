/*
 * Maps callback kinds to fixed integer codes. Every member has an explicit value, so the listing
 * order carries no meaning and the numbers must stay as they are. EVENT_IVS_ names use values from
 * 1 to 574, and DH_ names use 4352 and up.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CALLBACK_TYPE
    {
        /// <summary>
        /// Listed ahead of the DH_ codes, though its value falls in the EVENT_IVS_ range with the
        /// members at the end.
        /// </summary>
        EVENT_IVS_TRAFFICJUNCTION = 23,
        DH_COMM_ALARM = 4352,
        DH_SHELTER_ALARM = 4353,
        DH_DISK_FULL_ALARM = 4354,
        DH_DISK_ERROR_ALARM = 4355,
        DH_SOUND_DETECT_ALARM = 4356,
        DH_ALARM_DECODER_ALARM = 4357,
        DH_ALARM_ALARM_EX = 8449,
        DH_MOTION_ALARM_EX = 8450,
        DH_VIDEOLOST_ALARM_EX = 8451,
        /// <summary>
        /// Listed out of numeric order, between 8451 and 8452; only the value matters.
        /// </summary>
        DH_ALARM_FRONTDISCONNECT = 8498,
        DH_SHELTER_ALARM_EX = 8452,
        DH_SOUND_DETECT_ALARM_EX = 8453,
        DH_DISKFULL_ALARM_EX = 8454,
        DH_DISKERROR_ALARM_EX = 8455,
        DH_ALARM_AUDIO_MUTATION = 8569,
        DH_ALARM_NO_DISK = 8579,
        DH_EVENT_CROSSLINE_DETECTION = 8584,
        DH_EVENT_CROSSREGION_DETECTION = 8585,
        DH_EVENT_LEFT_DETECTION = 8586,
        DH_EVENT_FACE_DETECTION = 8587,
        DH_EVENT_TAKENAWAYDETECTION = 8589,
        DH_EVENT_MOTIONDETECT = 8591,
        DH_ALARM_BOX_ALARM = 12303,
        DH_ALARM_SMARTMOTION_HUMAN = 12309,
        DH_ALARM_SMARTMOTION_VEHICLE = 12310,
        DH_ALARM_SCENNE_CHANGE_ALARM = 12781,
        DH_ALARM_HIGH_DECIBEL = 12818,
        DH_ALARM_TRAFFIC_JUNCTION = 13382,
        EVENT_IVS_FACEDETECT = 26,
        EVENT_IVS_FACERECOGNITION = 279,
        EVENT_IVS_CROSSLINEDETECTION = 2,
        EVENT_IVS_CROSSREGIONDETECTION = 3,
        EVENT_IVS_ALL = 1,
        EVENT_IVS_MOVEDETECTION = 9,
        EVENT_IVS_CAMERACOVERDDETECTION = 17,
        EVENT_IVS_CAMERAMOVEDDETECTION = 18,
        EVENT_IVS_CROSSFENCEDETECTION = 287,
        EVENT_IVS_HUMANTRAIT = 533,
        EVENT_IVS_NONMOTORDETECT = 574
    }
}
