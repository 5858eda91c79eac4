/*
 * Limits record of one int and four one-byte chars, 8 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PEALimit
	{
		public int rectangle;

		public char areaMaxLineNum;

		public char lineNum;

		public char areaNum;

		public char rev;
	}
}
