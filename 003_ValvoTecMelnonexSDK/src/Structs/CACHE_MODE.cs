/*
 * Four explicitly numbered modes, 0 to 3, where 0 is CACHE_MODE_OFF.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CACHE_MODE
    {
        CACHE_MODE_OFF = 0,
        ADAPTIVE_CACHE = 1,
        REALTIME_FIRST = 2,
        FLUENCY_FIRST = 3
    }
}
