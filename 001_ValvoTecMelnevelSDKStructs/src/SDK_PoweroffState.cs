/*
 * An enable flag with a preset id, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PoweroffState
	{
		public bool bEnable;

		public int iPresetID;
	}
}
