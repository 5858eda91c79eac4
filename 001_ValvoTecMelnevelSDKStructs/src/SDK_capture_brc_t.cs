/*
 * Numbers four members from 0 to 3, and SDK_CAPTURE_BRC_NR's value of 3 equals the number of
 * members before it.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum SDK_capture_brc_t
{
	SDK_CAPTURE_BRC_CBR,
	SDK_CAPTURE_BRC_VBR,
	SDK_CAPTURE_BRC_MBR,
	SDK_CAPTURE_BRC_NR
}
