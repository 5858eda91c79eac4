/*
 * Six ints; bGainEn is an int flag, not a bool.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_COLOR_INFO
	{
		public int nBrightness;

		public int nContrast;

		public int nSaturation;

		public int nHue;

		public int nGain;

		public int bGainEn;
	}
}
