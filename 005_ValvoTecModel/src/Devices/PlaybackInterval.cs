/*
 * Playback intervals whose values are seconds, from 30 to 600.
 */
namespace ValvoTec.Model.Devices
{
    public enum PlaybackInterval
    {
        Sec30 = 30,
        Sec60 = 60,
        Sec180 = 180,
        FiveMinutes = 300,
        Sec600 = 600
    }
}
