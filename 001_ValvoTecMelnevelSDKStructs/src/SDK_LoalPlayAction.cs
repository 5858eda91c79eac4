/*
 * Local playback actions as ints: pause 0, continue 1, fast 2 and slow 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 本地回放控制
    /// </summary>
    public enum SDK_LoalPlayAction : int
    {
        SDK_Local_PLAY_PAUSE = 0,
        SDK_Local_PLAY_CONTINUE,
        SDK_Local_PLAY_FAST,
        SDK_Local_PLAY_SLOW
    }
}
