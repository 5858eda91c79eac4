/*
 * Integer x/y coordinate pair, 8 bytes in native layout.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_Point
	{
		public int x;

		public int y;
	}
}
