/*
 * Lower-garment codes: 0 unknown, 1 trousers, 2 shorts, 3 skirt.
 */
namespace ValvoTec.Model.IVS
{
    public enum TrousersType
    {
        UNKNOWN = 0,
        TROUSERS = 1,
        SHORTS = 2,
        SKIRT = 3,
    }
}
