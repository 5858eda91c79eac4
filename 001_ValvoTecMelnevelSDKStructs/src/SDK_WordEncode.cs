/*
 * Names three encodings numbered 0, 1 and 2 in declared order, with no trailing count member.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SDK_WordEncode
{
	SDK_WORD_ENCODE_GB2312,
	SDK_WORD_ENCODE_UNICODE,
	SDK_WORD_ENCODE_UTF8
}
