/*
 * Two preview types, 0 and 1, followed by SDK_PREVIEW_TYPES_NR as 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PreviewTypes
	{
		SDK_PREVIEW_TYPES_TOUR,
		SDK_PREVIEW_TYPES_TALK,
		SDK_PREVIEW_TYPES_NR
	}
}
