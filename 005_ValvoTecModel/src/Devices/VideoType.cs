/*
 * Video kinds numbered 0 to 5, with MP4 as the default 0.
 */
namespace ValvoTec.Model.Devices
{
    public enum VideoType
    {
        MP4 = 0,
        Regular = 1,
        Alarm = 2,
        MotionDetection = 3,
        Ivs = 4,
        POS = 5
    }
}
