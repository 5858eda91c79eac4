/*
 * A tour id plus 20 inline SDK_PtzTour_Preset entries, 164 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzTour
	{
		public int nTourId;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
		public SDK_PtzTour_Preset[] nTourNum;
	}
}
