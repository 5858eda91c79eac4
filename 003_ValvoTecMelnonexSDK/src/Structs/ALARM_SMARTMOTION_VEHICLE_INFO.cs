/*
 * Smart-motion vehicle alarm laid out like the human variant, with UTC before PTS and no size
 * field. The 32 regions and 64 vehicle objects always marshal at full length. nSmartRegionNum
 * follows the region array, nVehicleObjectNum precedes the object array, and 1024 reserved bytes
 * end it.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_SMARTMOTION_VEHICLE_INFO
	{
		public int nChannelID;

		public NetSDKCS.NET_TIME_EX UTC;

		public double PTS;

		public int nEventID;

		public int nEventAction;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public global::ValvoTec.MelnonexSDK.Structs.NET_MOTIONDETECT_REGION_INFO[] stuSmartRegion;

		public uint nSmartRegionNum;

		public uint nVehicleObjectNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public global::ValvoTec.MelnonexSDK.Structs.NET_SMARTDETECT_VEHICLE_OBJECT[] stuVehicleObject;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
		public byte[] bReserved;
	}
}
