using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LprBlackWhiteListMode
    {
        /// <summary>
        /// Two bytes come before the nested 2-byte match-mode record.
        /// </summary>
        public char chListType; // 名单类型 0-白名单 1-黑名单
        public char chWorkMode; // 工作模式 0-关闭 1-下位机模式 2-上位机模式
        public SDK_LprBlackWhiteListMatchMode stFuzzyMatchMode; // 模糊匹配类型
    }
}
