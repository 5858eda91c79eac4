/*
 * Implicit 0 to 2; the last value, 2, equals the number of members before it.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum CFG_ATTACHMENT_TYPE
    {
        ATTACHMENT_TYPE_PIC,
        ATTACHMENT_TYPE_VIDEO,
        ATTACHMENT_TYPE_NUM
    }
}
