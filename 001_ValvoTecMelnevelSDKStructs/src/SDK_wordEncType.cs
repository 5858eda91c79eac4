/*
 * Numbers four members from 0 to 3, and SDK_wordEnc_NR's value of 3 equals the number of members
 * before it.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SDK_wordEncType
{
	SDK_wordEnc_GB2312,
	SDK_wordEnc_Unicode,
	SDK_wordEnc_UTF8,
	SDK_wordEnc_NR
}
