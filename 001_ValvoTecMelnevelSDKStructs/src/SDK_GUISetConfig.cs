/*
 * Display settings: an int window alpha followed by eleven bools, each marshaled as four bytes by
 * default, that toggle titles, channel states and other items.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_GUISetConfig
    {
        public int iWindowAlpha;
        public bool bTimeTitleEn;
        public bool bChannelTitleEn;
        public bool bAlarmStatus;
        public bool bRecordStatus;
        public bool bChanStateRecEn;
        public bool bChanStateVlsEn;
        public bool bChanStateLckEn;
        public bool bChanStateMtdEn;
        public bool bBitRateEn;
        public bool bRemoteEnable;
        public bool bDeflick;
    }
}
