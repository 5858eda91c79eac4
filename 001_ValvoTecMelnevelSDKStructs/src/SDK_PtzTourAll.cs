/*
 * Sixty-four SDK_PtzTours entries inline; at 3280 bytes each, the record is 209920 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzTourAll
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public SDK_PtzTours[] vPtzTour;
	}
}
