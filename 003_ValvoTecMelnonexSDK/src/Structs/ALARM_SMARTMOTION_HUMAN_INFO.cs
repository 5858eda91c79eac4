/*
 * Smart-motion human alarm with no leading size field, where UTC comes before PTS, the reverse of
 * ALARM_MOTIONDETECT_INFO. The 32-entry region array and 64-entry human array always marshal in
 * full. nSmartRegionNum follows the region array, nHumanObjectNum precedes the object array, and
 * 1024 reserved bytes close the block.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_SMARTMOTION_HUMAN_INFO
	{
		public int nChannelID;

		public NetSDKCS.NET_TIME_EX UTC;

		public double PTS;

		public int nEventID;

		public int nEventAction;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public global::ValvoTec.MelnonexSDK.Structs.NET_MOTIONDETECT_REGION_INFO[] stuSmartRegion;

		public uint nSmartRegionNum;

		public uint nHumanObjectNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public global::ValvoTec.MelnonexSDK.Structs.NET_SMARTDETECT_HUMAN_OBJECT[] stuHumanObject;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public byte[] bReserved;
	}
}
