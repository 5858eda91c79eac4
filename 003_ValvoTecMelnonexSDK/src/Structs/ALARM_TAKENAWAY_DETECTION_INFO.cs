/*
 * Taken-away event record whose layout matches ALARM_EVENT_LEFT_INFO field for field: event
 * header, count, level, preset id and a 64-char name.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_TAKENAWAY_DETECTION_INFO
	{
		public uint dwSize;

		public int nChannelID;

		public double PTS;

		public NetSDKCS.NET_TIME_EX UTC;

		public int nEventID;

		public int nEventAction;

		public int nOccurrenceCount;

		public int nLevel;

		public short nPreserID;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] szPresetName;
	}
}
