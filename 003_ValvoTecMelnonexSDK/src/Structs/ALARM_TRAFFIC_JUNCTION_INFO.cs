/*
 * Mirrors a traffic-junction event as one sequential block: channel and name, state bytes, timing,
 * object and vehicle data, file and resolution info, person and non-motor attributes, card and
 * common info, then 2048 reserved bytes. Field order and every SizeConst set the native offsets,
 * so no field may be moved, dropped or resized. The reserved byte runs hold their space so that
 * later fields keep their offsets.
 */
using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_TRAFFIC_JUNCTION_INFO
	{
		public int nAction;

		public int nChannelID;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] szName;

		public byte byMainSeatBelt;

		public byte bySlaveSeatBelt;

		public byte byVehicleDirection;

		public byte byOpenStrobeState;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public byte[] byReserved1;

		public double PTS;

		public NET_TIME_EX UTC;

		public int nEventID;

		public DH_MSG_OBJECT stuObject;

		public int nLane;

		public uint dwBreakingRule;

		public NET_TIME_EX RedLightUTC;

		public DH_EVENT_FILE_INFO stuFileInfo;

		public int nSequence;

		public int nSpeed;

		public byte byDirection;

		public byte byLightState;

		public byte byReserved2;

		public byte byImageIndex;

		public DH_MSG_OBJECT stuVehicle;

		public uint dwSnapFlagMask;

		public DH_RESOLUTION_INFO stuResolution;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
		public char[] szRecordFile;

		/// <summary>
		/// Private, yet still marshalled in place; code outside the struct cannot read it, and the
		/// same holds for stuGPSInfo and stTrafficCar.
		/// </summary>
		private EVENT_JUNCTION_CUSTOM_INFO stuCustomInfo;

		public byte byPlateTextSource;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public byte[] byReserved3;

		private NET_GPS_INFO stuGPSInfo;

		public byte byNoneMotorInfo;

		public byte byBag;

		public byte byUmbrella;

		public byte byCarrierBag;

		public byte byHat;

		public byte byHelmet;

		public byte bySex;

		public byte byAge;

		public NET_COLOR_RGBA stuUpperBodyColor;

		public NET_COLOR_RGBA stuLowerBodyColor;

		public byte byUpClothes;

		public byte byDownClothes;

		public NET_EXTENSION_INFO stuExtensionInfo;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
		public byte[] byReserved4;

		public int nTriggerType;

		private DEV_EVENT_TRAFFIC_TRAFFICCAR_INFO stTrafficCar;

		public uint dwRetCardNumber;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public EVENT_CARD_INFO[] stuCardInfo;

		public EVENT_COMM_INFO stCommInfo;

		/// <summary>
		/// Marshals as a 4-byte BOOL by default, not as one byte.
		/// </summary>
		public bool bNonMotorInfoEx;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
		public byte[] byReserved;
	}
}
