/*
 * Numbers four manufacturer choices 0 to 3 by declaration order.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_Manufacturer
    {
        MF_XIONGMAI,
        MF_HIKVISION,
        MF_MELNONEX,
        MF_JOVISION
    }
}
