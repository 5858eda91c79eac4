/*
 * Request record made of seven fixed ANSI buffers of 64, 12, 128, 64, 64, 64 and 24 characters.
 * Every field is one-byte characters, so no padding appears and the record totals 420 bytes.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PhoneInfo
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] command;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
		public char[] type;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] asid;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] username;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] password;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] acme;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
		public char[] resume;
	}
}
