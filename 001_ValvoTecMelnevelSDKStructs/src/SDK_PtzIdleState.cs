/*
 * An enable flag plus time, state and id ints, 16 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzIdleState
	{
		public bool bEnable;

		public int iTime;

		public int iIdleState;

		public int iId;
	}
}
