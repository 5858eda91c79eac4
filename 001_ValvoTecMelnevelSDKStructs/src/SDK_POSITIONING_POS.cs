/*
 * An int degree, a one-byte direction char and three reserved chars, 8 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_POSITIONING_POS
	{
		public int degree;

		public char direction;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public char[] res;
	}
}
