/*
 * Places one text entry at an index, an X/Y position and a channel, with a fixed 1024-character
 * ANSI buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_OSDInfo
	{
		public int index;

		public int nX;

		public int nY;

		public int nChannel;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public char[] pOSDStr;
	}
}
