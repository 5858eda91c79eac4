/*
 * Fixed-layout alarm-box record: event header fields, a 64-byte channel name buffer, box and alarm
 * indexes, then 1016 reserved bytes that hold their place.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_BOX_ALARM_INFO
	{
		public int nAction;

		public int nChannelID;

		public double dbPTS;

		public NetSDKCS.NET_TIME_EX stuTime;

		public int nEventID;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public byte[] szAlarmChannelName;

		public int nAlarmBoxIndex;

		public int nAlarmIndex;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1016)]
		public byte[] byReserved;
	}
}
