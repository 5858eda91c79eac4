/*
 * A running flag and a line id, 8 bytes with the bool marshaled as a BOOL.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PanonState
	{
		public bool bRunning;

		public int lineID;
	}
}
