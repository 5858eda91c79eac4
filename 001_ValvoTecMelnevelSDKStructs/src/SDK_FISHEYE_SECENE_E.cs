/*
 * Fisheye scene codes 0 to 11 stored as 32-bit ints. Each value is written out explicitly, so
 * reordering the members leaves the codes exchanged with native code unchanged.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_FISHEYE_SECENE_E : int
    {
        SDK_FISHEYE_SECENE_ORIG = 0,
        SDK_FISHEYE_SECENE_R = 1,
        SDK_FISHEYE_SECENE_P180_ALL = 2,
        SDK_FISHEYE_SECENE_P180_ONE = 3,
        SDK_FISHEYE_SECENE_P180_TWO = 4,
        SDK_FISHEYE_SECENE_P360_FULL = 5,
        SDK_FISHEYE_SECENE_P360_SEPE = 6,
        SDK_FISHEYE_SECENE_P360_HALF = 7,
        SDK_FISHEYE_SECENE_ROP_R = 8,
        SDK_FISHEYE_SECENE_RORR_R = 9,
        SDK_FISHEYE_SECENE_RRRR_R = 10,
        SDK_FISHEYE_SECENE_RRP_R = 11,
    }
}
