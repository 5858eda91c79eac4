/*
 * Result order by time: 1 ascending, 2 descending, 0 unknown.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_RESULT_ORDER_TYPE
    {
        EM_RESULT_ORDER_UNKNOWN = 0,
        EM_RESULT_ORDER_ASCENT_BYTIME = 1,
        EM_RESULT_ORDER_DESCENT_BYTIME = 2,
    }
}
