/*
 * Two int counts: alarm inputs, then alarm outputs.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_CAP_EXALARMBOX_INFO
	{
		public int nAlarmInCount;

		public int nAlarmOutCount;
	}
}
