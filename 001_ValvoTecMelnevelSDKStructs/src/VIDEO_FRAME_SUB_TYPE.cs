/*
 * Is internal, numbering its members 0 to 3 and then 5 and 6, so 4 is unnamed.
 */
namespace ValvoTec.MelnevelSDK.Structs;

internal enum VIDEO_FRAME_SUB_TYPE
{
	FrameSubTypeIFrame,
	FrameSubTypePFrame,
	FrameSubTypeBFrame,
	FrameSubTypeSFrame,
	FrameSubTypeDataText = 5,
	FrameSubTypeDataIntl
}
