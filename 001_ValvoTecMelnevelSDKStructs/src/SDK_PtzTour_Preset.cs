/*
 * A preset id and time pair, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzTour_Preset
	{
		public int nPresetId;

		public int nPresetTime;
	}
}
