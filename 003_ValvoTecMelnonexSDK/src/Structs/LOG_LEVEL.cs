/*
 * Single member LOG_LevelDebug, implicitly zero and so equal to default.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum LOG_LEVEL
    {
        LOG_LevelDebug,
    }
}
