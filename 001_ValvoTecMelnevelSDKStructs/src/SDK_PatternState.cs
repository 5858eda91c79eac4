/*
 * Same shape as SDK_PanonState: a running flag and a line id.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PatternState
	{
		public bool bRunning;

		public int lineID;
	}
}
