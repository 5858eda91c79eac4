/*
 * Push type codes: plate is 0, face is 1, and ALL is 0xFF.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_INTEL_PUSH_TYPE
    {
        SDK_INTEL_PUSH_TYPE_CAR_PLATE,
        SDK_INTEL_PUSH_TYPE_FACE,
        SDK_INTEL_PUSH_TYPE_ALL = 0xFF
    }
}
