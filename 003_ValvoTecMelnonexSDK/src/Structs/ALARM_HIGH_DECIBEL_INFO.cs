/*
 * High-decibel alarm: audio channel, action, time, then 1024 reserved bytes; it has no size field.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_HIGH_DECIBEL_INFO
	{
		public int nAudioChannel;

		public int nAction;

		public NetSDKCS.NET_TIME_EX stuTime;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public byte[] byReserved;
	}
}
