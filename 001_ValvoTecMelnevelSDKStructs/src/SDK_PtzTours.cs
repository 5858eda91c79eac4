/*
 * Twenty inline SDK_PtzTour entries of 164 bytes each, 3280 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzTours
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public SDK_PtzTour[] nPtzTours;
	}
}
