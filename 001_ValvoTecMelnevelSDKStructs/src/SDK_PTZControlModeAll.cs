/*
 * Sixty-four SDK_PTZControlMode entries inline, 256 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PTZControlModeAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PTZControlMode[] CtrlModeAll;
	}
}
