/*
 * Two int fields, nSwitch and nLight, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PowerSocketSet
	{
		public int nSwitch;

		public int nLight;
	}
}
