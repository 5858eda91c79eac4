/*
 * Cap kind codes, with 0 as unknown and three cap kinds from 1 to 3.
 */
namespace ValvoTec.Model.IVS
{
    public enum CapType
    {
        UNKNOWN = 0,
        ORDINARY = 1,
        HELMET = 2,
        SAFE = 3,

    }
}
