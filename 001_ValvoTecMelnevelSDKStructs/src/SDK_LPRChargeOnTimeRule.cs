using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 按时间收费规则
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRChargeOnTimeRule
    {
        /// <summary>
        /// Four one-byte fields come first, then six 16-bit fields. Money is in yuan and times are
        /// in minutes.
        /// </summary>
        public char ucEnable; //保留使能
        public char ucVehType; //车类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] aucReserved;
        public short usCyclePay; //每次收费 单位为元
        public short usStartPay; //起始收费 单位为元
        public short usFreeTime; //免停时间 单位为分钟
        /// <summary>
        /// A 16-bit field, so the largest minute count is 32767.
        /// </summary>
        public short usCycleTime; //周期时间 单位为分钟
        public short usStartTime; //起始时间 单位为分钟
        public short usTotalPreDay; //单日截止收费 单位为元
    }
}
