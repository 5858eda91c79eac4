/*
 * Push image types start at 1, so SDK_INTEL_PUSH_IMG_TYPE_NR is 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_INTEL_PUSH_IMG_TYPE
    {
        SDK_INTEL_PUSH_IMG_TYPE_FULL = 1,
        SDK_INTEL_PUSH_IMG_TYPE_TARGET,
        SDK_INTEL_PUSH_IMG_TYPE_NR
    }
}
