/*
 * Three ints for bit rate, frequency and maximum volume, 12 bytes in all.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_AUDIO_FORMAT
    {
        public int nBitRate;
        public int nFrequency;
        public int nMaxVolume;
    }
}
