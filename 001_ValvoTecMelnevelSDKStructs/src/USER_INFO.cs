/*
 * Holds an int, a 6400-char buffer, four 32-char buffers and two bools. Unlike USER_GROUP_INFO,
 * the large buffer comes second, and each bool marshals as four bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct USER_INFO
{
	public int rigthNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6400)]
	public char[] rights;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] Groupname;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] memo;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] name;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public char[] passWord;

	public bool reserved;

	public bool shareable;
}
