/*
 * List work modes 0 to 2; LPR_LIST_WORK_MODE_ALL is 3, one past the last mode.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 黑白名单工作模式
    /// </summary>
    public enum SDK_LPR_BLACK_WHITE_LIST_WORK_MODE
    {
        LPR_LIST_WORK_MODE_CLOSE,
        LPR_LIST_WORK_MODE_OFFLINE_WORK,
        LPR_LIST_WORK_MODE_ALWAYS_WORK,

        LPR_LIST_WORK_MODE_ALL
    }

}
