/*
 * Holds two int fields, marshaled in declared order as eight bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_URP_TRIPWIRE_LIMIT_PARA_S
{
    public int iMinDist;

    public int iMinTime;
}
