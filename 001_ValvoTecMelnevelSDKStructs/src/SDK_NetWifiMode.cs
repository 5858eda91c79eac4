/*
 * One mode int followed by seven reserved ints, 32 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetWifiMode
	{
		public int autoSwitchAPMode;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public int[] reserve;
	}
}
