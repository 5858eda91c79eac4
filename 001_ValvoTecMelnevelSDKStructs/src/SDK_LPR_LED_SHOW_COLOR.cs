/*
 * LED colors: red is 0, green 1 and yellow 2; LPR_LED_COLOR_MAX is 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 公共:Led显示颜色
    /// </summary>
    public enum SDK_LPR_LED_SHOW_COLOR
    {
        LPR_LED_COLOR_RED,
        LPR_LED_COLOR_GREEN,
        LPR_LED_COLOR_YELLOW,

        LPR_LED_COLOR_MAX
    };
}
