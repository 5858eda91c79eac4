/*
 * A count followed by one fixed 1792-character buffer; nStrNum does not resize the buffer.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_QuestionDelivery
	{
		public int nStrNum;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1792)]
		public char[] vQuestionStr;
	}
}
