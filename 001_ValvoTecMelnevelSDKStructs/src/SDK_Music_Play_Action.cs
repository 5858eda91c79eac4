/*
 * Numbers four music playback actions 0 to 3: play, stop, pause, continue.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_Music_Play_Action
    {
        SDK_MUSIC_ACTION_PLAY = 0,
        SDK_MUSIC_ACTION_STOP,
        SDK_MUSIC_ACTION_PAUSE,
        SDK_MUSIC_ACTION_CONTINUE
    }
}
