/*
 * Implicit numbering from 0: G711A is 0, PCM 1, and so on to AAC at 4.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CFG_AUDIO_FORMAT
    {
        AUDIO_FORMAT_G711A = 0,
        AUDIO_FORMAT_PCM,
        AUDIO_FORMAT_G711U,
        AUDIO_FORMAT_AMR,
        AUDIO_FORMAT_AAC
    }
}
