/*
 * A BOOL lift command flag and a channel number.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PlateDetectLiftBar
	{
		public bool bLiftBarCmd;

		public int iChannel;
	}
}
