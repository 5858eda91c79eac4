/*
 * List operations run from add at 0 to export at 5; LPR_LIST_OPT_TYPE_ALL is 6, one past the last
 * operation.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 黑白名单操作类型
    /// </summary>
    public enum SDK_LPR_LIST_OPT_TYPE
    {
        LPR_LIST_OPT_ADD,
        LPR_LIST_OPT_DELETE,
        LPR_LIST_OPT_UPDATE,
        LPR_LIST_OPT_SEEK,
        LPR_LIST_OPT_IMPORT,
        LPR_LIST_OPT_EXPORT,
        LPR_LIST_OPT_TYPE_ALL,
    }
}
