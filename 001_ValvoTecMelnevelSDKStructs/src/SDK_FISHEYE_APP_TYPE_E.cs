/*
 * Three fisheye application type codes, 0 to 2, for native calls.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_FISHEYE_APP_TYPE_E
    {
        SDK_FISHEYE_APP_CEIL = 0,
        SDK_FISHEYE_APP_TABL = 1,
        SDK_FISHEYE_APP_WALL = 2
    }
}
