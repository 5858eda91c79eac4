/*
 * A question index with a 256-character answer buffer, 260 bytes natively.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PwdPresetQsPair
	{
		public int questionIndex;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
		public char[] strAnswer;
	}
}
