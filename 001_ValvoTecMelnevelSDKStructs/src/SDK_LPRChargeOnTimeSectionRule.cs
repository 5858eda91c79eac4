using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 按时间段收费规则
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRChargeOnTimeSectionRule
    {
        /// <summary>
        /// The fields match SDK_LPRChargeOnTimeRule, followed by a time window given in minutes
        /// from midnight.
        /// </summary>
        public char ucEnable; //保留使能
        public char ucVehType; //车类型
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public char[] aucReserved;
        public short usCyclePay; //每次收费 单位为元
        public short usStartPay; //起始收费 单位为元
        public short usFreeTime; //免停时间 单位为分钟
        public short usCycleTime; //周期时间 单位为分钟
        public short usStartTime; //起始时间 单位为分钟
        public short usTotalPreDay; //单日截止收费 单位为元
        /// <summary>
        /// For example, 4:00 is 4×60 = 240, and 20:20 is 20×60+20 = 1220.
        /// </summary>
        public short usSectionStartTime; // 时间段起始时间 分钟数 4:00
        public short usSectionEndTime; // 时间段结束时间 分钟数 20:20
    }
}
