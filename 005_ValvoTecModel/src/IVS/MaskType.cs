/*
 * Mask codes: 0 unknown, 1 NODISTI, 2 no mask, 3 wearing.
 */
namespace ValvoTec.Model.IVS
{
    public enum MaskType
    {
        UNKNOWN = 0,
        NODISTI = 1,
        NOMASK = 2,
        WEAR = 3,
    }
}
