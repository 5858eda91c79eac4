/*
 * A charging rule as nine ints: a need-charge flag and the fixed vehicle cycle and amount. These
 * are followed by the temporary vehicle free minutes, a maximum hours cap, and first-section and
 * per-section minutes and money.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SDK_LRPChargeRule
    {
        public int isNeedCharge;
        public int fixedCarChargeCycle;
        public int fixedCarMoneyEveryCycle;
        public int tempCarFreeMinutes;
        public int tempCarChargeMostHour;
        public int tempCarMinutesFirstSec;
        public int tempCarMoneyFirstSec;
        public int tempCarMinutesEverySec;
        public int tempCarMoneyEverySec;
    }
}
