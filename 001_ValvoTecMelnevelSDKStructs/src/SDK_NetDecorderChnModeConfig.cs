/*
 * Pairs the HVR capability record with the current capture mode as an int.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetDecorderChnModeConfig
    {
        public SDK_CAPTURE_TOTAL_HVRCAPV2 HVRTotalCap;
        public int HVRCurCapMode;
    }
}
