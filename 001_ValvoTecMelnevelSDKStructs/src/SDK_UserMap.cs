/*
 * Holds an int followed by exactly 64 inline USER_INFO records when marshaled.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_UserMap
{
	public int size;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
	public USER_INFO[] UserCfg;
}
