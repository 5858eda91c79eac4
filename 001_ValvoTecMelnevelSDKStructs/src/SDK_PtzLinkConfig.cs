/*
 * A type and value int pair, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PtzLinkConfig
	{
		public int iType;

		public int iValue;
	}
}
