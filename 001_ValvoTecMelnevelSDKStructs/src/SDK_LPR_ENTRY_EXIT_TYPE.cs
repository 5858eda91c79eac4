/*
 * Entry is 0, exit is 1, and LPR_ENTRY_EXIT_TYPE_ALL is 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 公共:出入口类型
    /// </summary>
    public enum SDK_LPR_ENTRY_EXIT_TYPE
    {
        LPR_TYPE_ENTRY,
        LPR_TYPE_EXIT,

        LPR_ENTRY_EXIT_TYPE_ALL
    };
}
