/*
 * The white list is 0, the black list is 1, and LPR_LIST_TYPE_ALL is 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 黑白名单类型
    /// </summary>
    public enum SDK_LPR_LIST_TYPE
    {
        LPR_LIST_WHITE,
        LPR_LIST_BLACK,

        LPR_LIST_TYPE_ALL
    }
}
