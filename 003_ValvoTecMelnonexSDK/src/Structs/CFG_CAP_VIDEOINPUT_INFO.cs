/*
 * Video-input capability record; its two bools marshal as 4-byte values between the ints.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_CAP_VIDEOINPUT_INFO
	{
		public int nMeteringRegionCount;

		public bool bFishEye;

		public bool bElectricFocus;

		public int dwExposureMode;

		public int nWideDynamicRange;

		public int nGlareInhibition;
	}
}
