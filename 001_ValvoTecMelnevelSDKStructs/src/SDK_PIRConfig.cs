/*
 * Pairs an enable flag and a level int with an SDK_EventHandler.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PIRConfig
	{
		public bool bEnable;

		public int iLevel;

		public SDK_EventHandler hEvent;
	}
}
