/*
 * Mouth-state codes: 0 unknown, 1 NODISTI, 2 closed, 3 open.
 */
namespace ValvoTec.Model.IVS
{
    public enum MouthType
    {
        UNKNOWN = 0,
        NODISTI = 1,
        CLOSE = 2,
        OPEN = 3,
    }
}
