/*
 * Holds an int followed by inline char buffers of 32, 32 and 6400 chars, so rights dominates the
 * marshaled size.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct USER_GROUP_INFO
{
	public int rigthNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] memo;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] name;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6400)]
	public char[] rights;
}
