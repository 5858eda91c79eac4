/*
 * Is internal, with four members numbered 0 to 3 and FrameTypeUnknown as 0.
 */
namespace ValvoTec.MelnevelSDK.Structs;

internal enum VIDEO_FRAME_TYPE
{
	FrameTypeUnknown,
	FrameTypeVideo,
	FrameTypeAudio,
	FrameTypeData
}
