/*
 * Five drawer kinds with implicit values 0 to 4 in declaration order.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum IVSDRAWER_TYPE
    {
        IVSDRAWER_RULE,
        IVSDRAWER_TRACK,
        IVSDRAWER_ALARM,
        IVSDRAWER_TRACKEX2,
        IVSDRAWER_SMARTMOTION,
    }
}
