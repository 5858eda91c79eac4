/*
 * List match modes 0 to 3, from exact to plain character matching; LPR_LIST_MATCH_MODE_ALL is 4.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 车牌黑白名单匹配模式
    /// </summary>
    public enum SDK_LPR_BLACK_WHITE_LIST_MATCH_MODE
    {
        LPR_LIST_MATCH_MODE_EXACT, // 精准匹配
        LPR_LIST_MATCH_MODE_IGNORE_CHINESE, // 忽略汉字匹配
        LPR_LIST_MATCH_MODE_SIMILAR_CHAR, //模糊匹配之相似字符匹配
        LPR_LIST_MATCH_MODE_PLAIN_CHAR, // 模糊匹配之字符匹配

        LPR_LIST_MATCH_MODE_ALL
    }
}
