/*
 * Explicit values, so T_AUDIO8 stays 100 even though it is listed second.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum AUDIO_TYPE
    {
        T_AUDIO16 = 101,
        T_AUDIO8 = 100,
    }
}
