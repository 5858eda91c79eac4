/*
 * Two analysis modes, tripwire at 0 and perimeter at 1.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_ANALYSE_MODE
    {
        SDK_ANALYSE_TRIPWIRE = 0,
        SDK_ANALYSE_PERIMETER = 1,
    }
}
