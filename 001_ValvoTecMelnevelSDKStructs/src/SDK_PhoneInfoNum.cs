/*
 * Wraps a single int count, nNum.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PhoneInfoNum
	{
		public int nNum;
	}
}
