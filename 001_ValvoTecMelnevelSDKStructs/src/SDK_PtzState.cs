/*
 * Aggregates six state records for tour, pattern, scan, panon, preset and poweroff, in that native
 * order.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzState
	{
		public SDK_TourState tourState;

		public SDK_PatternState patternState;

		public SDK_ScanState scanState;

		public SDK_PanonState panonState;

		public SDK_PresetState presetState;

		public SDK_PoweroffState poweroffState;
	}
}
