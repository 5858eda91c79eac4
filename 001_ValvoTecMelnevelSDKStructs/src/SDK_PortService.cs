/*
 * An enable flag and a port number, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PortService
	{
		public bool Enable;

		public int port;
	}
}
