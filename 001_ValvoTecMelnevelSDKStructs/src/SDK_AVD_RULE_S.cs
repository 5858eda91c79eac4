/*
 * A level followed by nine int enable switches, ten ints or 40 bytes in all.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AVD_RULE_S
    {
        public int iLevel;
        public int itBrightAbnmlEnable;
        public int iClarityEnable;
        public int iNoiseEnable;
        public int iColorEnable;
        public int iFreezeEnable;
        public int iNosignalEnable;
        public int iChangeEnable;
        public int iInterfereEnable;
        public int iPtzLoseCtlEnable;
    }
}
