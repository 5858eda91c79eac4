/*
 * An enable flag followed by minimum and maximum ints, in order.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_DEJITTER_RANGE
	{
		public bool bEnable;

		public int nDejitterMin;

		public int nDejitterMax;
	}
}
