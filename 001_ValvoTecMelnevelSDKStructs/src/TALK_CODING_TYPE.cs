/*
 * Numbers six members from 0 to 5, with TALK_DEFAULT as 0.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum TALK_CODING_TYPE
{
	TALK_DEFAULT,
	TALK_PCM,
	TALK_G711a,
	TALK_AMR,
	TALK_G711u,
	TALK_G726
}
