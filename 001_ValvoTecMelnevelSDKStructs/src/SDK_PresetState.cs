/*
 * An enable flag and a preset id, the same layout as SDK_PoweroffState.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PresetState
	{
		public bool bEnable;

		public int iPresetID;
	}
}
