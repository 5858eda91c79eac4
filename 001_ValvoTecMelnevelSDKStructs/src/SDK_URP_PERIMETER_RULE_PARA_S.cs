/*
 * Holds four int fields followed by a nested limit struct, marshaled in declared order.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_URP_PERIMETER_RULE_PARA_S
{
    public int iTypeLimit;

    public int iTypeHuman;

    public int iTypeVehicle;

    public int iMode;

    public SDK_URP_PERIMETER_LIMIT_PARA_S stLimitPara;
}
