/*
 * Limits record of an int and four one-byte ANSI chars, two single and two in Resv, 8 bytes in
 * total.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OSCLimit
	{
		public int rectangle;

		public char areaMaxLineNum;

		public char areaNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public char[] Resv;
	}
}
