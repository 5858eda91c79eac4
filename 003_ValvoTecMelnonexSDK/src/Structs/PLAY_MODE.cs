/*
 * Open modes for a player port's stream, which SetStreamOpenMode sends to the library as plain
 * numbers.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum PLAY_MODE
    {
        STREAME_FILE,
        STREAME_REALTIME,
    }
}
