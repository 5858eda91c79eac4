/*
 * Detection settings: two ints, four one-byte chars packed into 4 bytes, an int, an
 * SDK_LprGateSplitLine, seven inline SDK_RECT_S regions and three trailing ints. The four chars
 * end at offset 12, which places chVehicleBrond on a 4-byte boundary.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PlateDetectCfg
	{
		public int iDefaultL;

		public int iDefaultP;

		public char chPlateType;

		public char chVehicleColor;

		public char chVehicleSize;

		public char reserv;

		public int chVehicleBrond;

		public SDK_LprGateSplitLine stGateSplitLine;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
		public SDK_RECT_S[] astLpRect;

		public int iMaxWidth;

		public int iMinWidth;

		public int iSceneMode;
	}
}
