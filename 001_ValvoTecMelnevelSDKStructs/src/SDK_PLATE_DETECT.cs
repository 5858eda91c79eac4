/*
 * Result record with a 20-character plate code, 4-character color text and a float confidence, 28
 * bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PLATE_DETECT
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public char[] acPlateCode;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		public char[] acPlateColor;

		public float acfConfidence;
	}
}
