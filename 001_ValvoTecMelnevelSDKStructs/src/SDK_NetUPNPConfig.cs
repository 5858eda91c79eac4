/*
 * Two flags and three port numbers; each bool marshals as a 4-byte BOOL, so the record is 20
 * bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_NetUPNPConfig
	{
		public bool bEnable;

		public bool bState;

		public int iHTTPPort;

		public int iMediaPort;

		public int iMobliePort;
	}
}
