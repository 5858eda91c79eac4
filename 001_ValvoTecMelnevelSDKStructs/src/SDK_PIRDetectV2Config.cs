/*
 * Three flags, each a 4-byte BOOL when marshaled, followed by an SDK_EventHandler.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PIRDetectV2Config
	{
		public bool bEnable;

		public bool bInfraredEnable;

		public bool bInfraredRelevanceEnable;

		public SDK_EventHandler hEvent;
	}
}
