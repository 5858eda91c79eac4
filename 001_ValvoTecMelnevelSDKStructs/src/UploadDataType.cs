/*
 * Numbers eight members from 0 to 7, with VEHICLE as 0.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public enum UploadDataType
{
	VEHICLE,
	SDK_RECORD_STATE,
	SDK_DIGITCHN_STATE,
	SDK_TITLE_INFO,
	SDK_FUNCTION_STATE,
	SDK_ELECT_STATE,
	SDK_MUSICBOX_STATE,
	SDK_ADD_433DEV_RESULT
}
