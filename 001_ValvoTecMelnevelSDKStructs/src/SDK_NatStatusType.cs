/*
 * Numbers the four NAT states 0 to 3 in the order listed, from disabled to connected.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_NatStatusType
    {
        SDK_NAT_STATUS_DISENABLE,// NAT禁用
        SDK_NAT_STATUS_PROBING,  // NAT服务器探测
        SDK_NAT_STATUS_CONNECTING,// 链接NAT服务器
        SDK_NAT_STATUS_CONNECTED // 已经连接服务器
    }
}
