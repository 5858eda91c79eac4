/*
 * Holds an int followed by a 320-char inline buffer, marshaled one byte per char.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VGAResolutionAbility
{
	public int vVGANum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
	public char[] vVGAList;
}
