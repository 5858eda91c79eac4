/*
 * Encoding settings: an enable flag, high and low QP values, high and low FPS values, and a
 * channel number.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_IntelEnCodeCfg
    {
        public bool bEnable;
        public int highQP;
        public int lowQP;
        public int highFPS;
        public int lowFPS;
        public int Channel;
    }
}
