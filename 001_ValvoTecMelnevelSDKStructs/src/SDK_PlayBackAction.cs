/*
 * Seven actions numbered 0 to 6, with SDK_PLAY_SET_TYPE as 6.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PlayBackAction
	{
		SDK_PLAY_BACK_PAUSE,
		SDK_PLAY_BACK_CONTINUE,
		SDK_PLAY_BACK_SEEK,
		SDK_PLAY_BACK_FAST,
		SDK_PLAY_BACK_SLOW,
		SDK_PLAY_BACK_SEEK_PERCENT,
		SDK_PLAY_SET_TYPE
	}
}
