/*
 * Window display modes; 0 has no name, so a default value is unnamed.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    /// <summary>
    /// 窗口显示模式
    /// </summary>
    public enum DISPLAY_MODE
    {
        DISPLAY_NORMAL = 1,
        DISPLAY_QUARTER = 2,/// < 全画面
        MAX_DISPLAY_WND = 4,
    }
}
