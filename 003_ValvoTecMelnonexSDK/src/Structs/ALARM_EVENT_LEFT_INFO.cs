/*
 * Left-object event record: the six-field event header, occurrence count and level, a short preset
 * id and a 64-char preset name buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_EVENT_LEFT_INFO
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
