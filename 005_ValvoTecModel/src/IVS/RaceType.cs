/*
 * Race attribute codes, with 0 as unknown, 1 as NODISTI and three values from 2 to 4.
 */
namespace ValvoTec.Model.IVS
{
    public enum RaceType
    {
        UNKNOWN = 0,
        NODISTI = 1,
        YELLOW = 2,
        BLACK = 3,
        WHITE = 4,
    }
}
