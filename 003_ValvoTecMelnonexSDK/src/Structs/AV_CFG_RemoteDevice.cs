/*
 * Mirrors a native remote-device record: a size field, an enable flag, a run of fixed byte buffers
 * for text such as ID, IP, user and password, and then three channel-related ints. nPort sits
 * between the IP and protocol buffers, so its offset depends on both.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct AV_CFG_RemoteDevice
	{
		public int nStructSize;

		/// <summary>
		/// Marshals as a 4-byte BOOL by default.
		/// </summary>
		public bool bEnable;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szID;

		/// <summary>
		/// 32 bytes inline; each SizeConst sets a buffer's length, so changing one shifts every
		/// later field.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] szIP;

		public int nPort;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] szProtocol;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szUser;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szPassword;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] szSerial;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] szDevClass;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] szDevType;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szName;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public byte[] szAddress;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szGroup;

		public int nDefinition;

		public int nVideoChannel;

		public int nAudioChannel;
	}
}
