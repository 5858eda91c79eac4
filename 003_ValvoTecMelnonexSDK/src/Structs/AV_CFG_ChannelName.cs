/*
 * Channel name record: size and serial ints, then a 256-byte name buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct AV_CFG_ChannelName
	{
		public int nStructSize;

		public int nSerial;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public byte[] szName;
	}
}
