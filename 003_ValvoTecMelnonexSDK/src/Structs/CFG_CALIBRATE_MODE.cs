/*
 * Implicitly numbered 0 to 8 in declaration order, with CFG_CALIBRATE_MODE_UNKOWN as 0 and
 * CFG_CALIBRATE_MODE_NORMAL as 8; reordering changes the values.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CFG_CALIBRATE_MODE
    {
        CFG_CALIBRATE_MODE_UNKOWN,
        CFG_CALIBRATE_MODE_ORIGIAL,
        CFG_CALIBRATE_MODE_CONFIG,
        CFG_CALIBRATE_MODE_PANORAMA,
        CFG_CALIBRATE_MODE_DOUBLEPANORAMA,
        CFG_CALIBRATE_MODE_ORIGIALPLUSTHREEEPTZREGION,
        CFG_CALIBRATE_MODE_SINGLE,
        CFG_CALIBRATE_MODE_FOUREPTZREGION,
        CFG_CALIBRATE_MODE_NORMAL
    }
}
