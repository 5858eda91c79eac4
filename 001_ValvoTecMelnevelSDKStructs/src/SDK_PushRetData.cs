/*
 * Push result whose two string fields marshal as pointers to ANSI strings, not as inline buffers.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PushRetData
	{
		public int nPushIAType;

		public string pPushIAData;

		public int nChannel;

		public int nLenSize;

		public string pBuffer;
	}
}
