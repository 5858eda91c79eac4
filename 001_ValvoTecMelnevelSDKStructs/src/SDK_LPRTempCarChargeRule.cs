/*
 * Temporary vehicle charging rules: a flag and a mode character, then fixed inline arrays of 8
 * time rules, 8 per-count rules and 32 time-section rules.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    /// <summary>
    /// 临时车收费规则
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LPRTempCarChargeRule
    {
        /// <summary>
        /// These two characters come before the rule arrays, so every rule's offset depends on
        /// there being exactly two characters here; the marshaler also needs each array at its full
        /// declared length.
        /// </summary>
        public char isCharge; //保留字段
        public char chargeMode; //收费模式 DH_LPR_BILLING_MODE
        /// <summary>
        /// 按时间收费规则
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LPRChargeOnTimeRule[] atOnTimePay;

        /// <summary>
        /// 按次收费规则
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public SDK_LPRChargeOnTimesRule[] atTimesPay;

        /// <summary>
        /// 按时间段收费规则
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public SDK_LPRChargeOnTimeSectionRule[] atTimeSectionPay;
    }
}
