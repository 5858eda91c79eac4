/*
 * Numbers modules 0 to 5 by declaration order; the final ALL entry is 5, so reordering changes
 * every code.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_MODULE_TYPE
    {
        SDK_MODULE_TYPE_PEA,
        SDK_MODULE_TYPE_OSC,
        SDK_MODULE_TYPE_AVD,
        SDK_MODULE_TYPE_CPC,
        SDK_MODULE_TYPE_BCT,
        SDK_MODULE_TYPE_ALL
    }
}
