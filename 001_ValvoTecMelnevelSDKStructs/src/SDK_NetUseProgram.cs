/*
 * Groups an enable flag with 64-character user name, password and server address buffers, a port
 * and a 200-character description. ByValArray makes each char array an inline fixed field rather
 * than a pointer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetUseProgram
	{
		public bool bEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] UserName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] Password;

		public int Port;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] ServerAddr;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
		public char[] Describe;
	}
}
