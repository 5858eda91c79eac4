/*
 * GPS time sync settings: an enable flag, a time change value and an update period.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// GPS授时
    /// </summary>
    public struct SDK_GPSTimingConfig
    {
        public bool bEnable;
        public int timeChange;
        public int updatePeriod;
    }
}
