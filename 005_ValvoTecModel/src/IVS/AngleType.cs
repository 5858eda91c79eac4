/*
 * View-angle codes: 0 unknown, 1 front, 2 side, 3 back.
 */
namespace ValvoTec.Model.IVS
{
    public enum AngleType
    {
        UNKNOWN = 0,
        FRONT = 1,
        SIDE = 2,
        BACK = 3,
    }
}
