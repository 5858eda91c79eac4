/*
 * Maps a nullable alarm type to a video category and to the alarm-sound directory configured for
 * that type. Both methods switch on largely the same alarm types and treat a null type like an
 * unmapped one, returning the fallback value without reading anything else. The two switches are
 * separate lists, so they can differ: the IVS cross-line and cross-region types, for example,
 * appear only in the sound switch and so fall to the default video category.
 */
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Utils
{
    public static class AlarmTypeUtils
    {
        /// <summary>
        /// Groups alarm types into four categories. Motion types give MotionDetection. Device and
        /// storage faults and the local alarm give Alarm. Analytics types such as line crossing and
        /// face or plate recognition give Ivs. Everything else, including null, gives Regular.
        /// Example: SceneChange returns Ivs, while IvsCrossLineDetection reaches the default and
        /// returns Regular.
        /// </summary>
        public static VideoType ConvertToVideoType(AlarmType? alarmType)
        {
            // The switch only runs for a non-null value; a null type skips it and reaches the
            // final return.
            if (alarmType.HasValue)
                switch (alarmType)
                {
                    case AlarmType.VideoMotion:
                    case AlarmType.SmartMotionDetect:
                        {
                            return VideoType.MotionDetection;
                        }
                    case AlarmType.Masking:
                    case AlarmType.VideoLoss:
                    case AlarmType.FullDisk:
                    case AlarmType.StorageFailure:
                    case AlarmType.AlarmLocal:
                    case AlarmType.SystemOffline:
                        {
                            return VideoType.Alarm;
                        }
                    case AlarmType.LeftDetection:
                    case AlarmType.TakenAwayDetection:
                    case AlarmType.FaceDetection:
                    case AlarmType.UrgencyCall:
                    case AlarmType.CrossLineDetection:
                    case AlarmType.CrossRegionDetection:
                    case AlarmType.SceneChange:
                    case AlarmType.AudioMutationDetection:
                    case AlarmType.FaceRecognized:
                    case AlarmType.FaceUnrecognized:
                    case AlarmType.TrafficJunction:
                    case AlarmType.LPRAuthorized:
                    case AlarmType.LPRUnauthorized:
                        {
                            return VideoType.Ivs;
                        }

                    // Any alarm type not listed in the cases above lands here as a regular
                    // recording.
                    default:
                        {
                            return VideoType.Regular;
                        }
                }
            return VideoType.Regular;
        }

        /// <summary>
        /// Returns the directory from settings that holds the sound for the given alarm type, or
        /// null when the type is null or has no mapping. settings is only read for a mapped type. A
        /// null settings object therefore throws NullReferenceException there, but not for a null
        /// or unmapped type. Both motion types share one directory, and each IVS line or region
        /// type shares the directory of its plain counterpart.
        /// </summary>
        public static string AlarmTypeToSound(AlarmType? alarmType, SystemSettings settings)
        {
            if (alarmType.HasValue)
                switch (alarmType)
                {
                    case AlarmType.VideoMotion:
                    case AlarmType.SmartMotionDetect:
                        return settings.MotionDetectionDirectory;
                    case AlarmType.Masking:
                        return settings.MaskingsDirectory;
                    case AlarmType.VideoLoss:
                        return settings.VideoLossDirectory;
                    case AlarmType.FullDisk:
                        return settings.FullDiskDirectory;
                    case AlarmType.StorageFailure:
                        return settings.DiskErrorDirectory;
                    case AlarmType.SystemOffline:
                        return settings.DeviceOfflineDirectory;
                    case AlarmType.AlarmLocal:
                        return settings.ExternalDirectory;
                    case AlarmType.LeftDetection:
                        return settings.LeftDetectionSoundDirectory;
                    case AlarmType.TakenAwayDetection:
                        return settings.TakenAwayDetectionSoundDirectory;
                    case AlarmType.FaceDetection:
                        return settings.FaceDetectionSoundDirectory;
                    case AlarmType.CrossLineDetection:
                        return settings.CrossLineDetectionSoundDirectory;
                    case AlarmType.CrossRegionDetection:
                        return settings.CrossRegionDetectionSoundDirectory;
                    case AlarmType.SceneChange:
                        return settings.CameraMovedSoundDirectory;
                    case AlarmType.AudioMutationDetection:
                        return settings.AudioDetectionSoundDirectory;
                    case AlarmType.FaceRecognized:
                        return settings.FaceRecognizedSoundDirectory;
                    case AlarmType.FaceUnrecognized:
                        return settings.FaceUnrecognizedSoundDirectory;
                    // TrafficJunction uses the general LPR directory, while the authorized and
                    // unauthorized plate results have their own.
                    case AlarmType.TrafficJunction:
                        return settings.LPRSoundDirectory;
                    case AlarmType.LPRAuthorized:
                        return settings.LPRAuthorizedSoundDirectory;
                    case AlarmType.LPRUnauthorized:
                        return settings.LPRUnauthorizedSoundDirectory;
                    case AlarmType.IvsCrossLineDetection:
                        return settings.CrossLineDetectionSoundDirectory;
                    case AlarmType.IvsCrossRegionDetection:
                        return settings.CrossRegionDetectionSoundDirectory;
                    default:
                        return null;
                }
            return null;
        }
    }
}
