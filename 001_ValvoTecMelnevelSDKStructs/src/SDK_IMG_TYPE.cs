/*
 * Image type codes 0 to 2; SDK_IMG_TYPE_NR becomes 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_IMG_TYPE : int
    {
        SDK_IMG_TYPE_DEFAULT = 0,
        SDK_IMG_TYPE_1 = 1,
        SDK_IMG_TYPE_2 = 2,
        SDK_IMG_TYPE_NR, // Must be last one
    }
}
