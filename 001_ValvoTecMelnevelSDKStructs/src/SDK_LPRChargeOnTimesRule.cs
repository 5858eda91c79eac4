using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 按次收费规则
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRChargeOnTimesRule
    {
        /// <summary>
        /// Four single bytes, so ucMaxTime ranges from 0 to 255.
        /// </summary>
        public char ucEnable; //保留使能
        public char ucVehType; //车类型
        public char ucMaxTime; //当日内最多收取次数
        public char ucReserved;
        public short usPayOne; //每次收费 单位为元
        public short usFreeTime; //免费时间 单位为分钟
        /// <summary>
        /// The free and paid windows are given in minutes from midnight.
        /// </summary>
        public short usFreeStartTime; //免费时段起始时间 单位为分钟
        public short usFreeEndTime; //免费时段终止时间 单位为分钟
        public short usPayStartTime; //收费时段起始时间 单位为分钟
        public short usPayEndTime; //收费时段终止时间 单位为分钟
    }
}
