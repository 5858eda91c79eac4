/*
 * Holds three ints, an inline block of eight SDK_URP_TRIPWIRE_S entries, and then a nested limit
 * struct, marshaled in that order.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_URP_TRIPWIRE_RULE_PARA_S
{
	public int iTypeLimit;

	public int iTypeHuman;

	public int iTypeVehicle;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public SDK_URP_TRIPWIRE_S[] astLines;

	public SDK_URP_TRIPWIRE_LIMIT_PARA_S stLimitPara;
}
