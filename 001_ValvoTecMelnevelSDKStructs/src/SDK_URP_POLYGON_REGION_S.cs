/*
 * Holds two ints and an inline array that marshals exactly eight points.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_URP_POLYGON_REGION_S
{
	public int iValid;

	public int iPointNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
	public URP_SDK_POINT_S[] astPoint;
}
