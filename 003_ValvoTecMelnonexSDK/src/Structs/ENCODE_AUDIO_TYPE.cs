/*
 * Audio encoding types with explicit, sparse values: after UNKNOWN at 0 they run from PCM at 7 to
 * OPUS at 38, with no members for 1 to 6, 17 to 21, 23, 24 and 35 to 37, so a value cannot serve
 * as a dense array index.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum ENCODE_AUDIO_TYPE
    {
        ENCODE_AUDIO_UNKNOWN = 0,
        ENCODE_AUDIO_PCM = 7,
        ENCODE_AUDIO_G729 = 8,
        ENCODE_AUDIO_IMA = 9,
        ENCODE_PCM_MULAW = 10,
        ENCODE_AUDIO_G721 = 11,
        ENCODE_PCM8_VWIS = 12,
        ENCODE_MS_ADPCM = 13,
        ENCODE_AUDIO_G711A = 14,
        ENCODE_AUDIO_AMR = 15,
        ENCODE_AUDIO_PCM16 = 16,
        ENCODE_AUDIO_G711U = 22,
        ENCODE_AUDIO_G723 = 25,
        ENCODE_AUDIO_AAC = 26,
        ENCODE_AUDIO_G726_40 = 27,
        ENCODE_AUDIO_G726_32 = 28,
        ENCODE_AUDIO_G726_24 = 29,
        ENCODE_AUDIO_G726_16 = 30,
        ENCODE_AUDIO_MP2 = 31,
        ENCODE_AUDIO_OGG = 32,
        ENCODE_AUDIO_MP3 = 33,
        ENCODE_AUDIO_G722_1 = 34,
        ENCODE_AUDIO_OPUS = 38,
    }
}
