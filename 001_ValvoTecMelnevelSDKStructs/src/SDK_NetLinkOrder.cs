/*
 * Pairs a network type with its switch-over order value, 8 bytes.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_NetLinkOrder
    {
        public int netType; // 网络类型
        public int netOrder;    // 网络切换的顺序序列标志值1-N, 各类型网络的顺序值是唯一的.
    }
}
