/*
 * Fisheye bulb work modes 0 to 2; FISHEYE_BULB_MODE_NR takes the next value, 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_FISHEYE_BULB_MODE_E
    {
        FISHEYE_BULB_MODE_TIMING = 0,
        FISHEYE_BULB_MODE_OPEN = 1,
        FISHEYE_BULB_MODE_CLOSE = 2,
        FISHEYE_BULB_MODE_NR
    }
}
