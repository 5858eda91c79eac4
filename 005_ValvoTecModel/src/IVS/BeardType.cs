/*
 * Beard codes: 0 unknown, 1 NODISTI, 2 no beard, 3 beard present.
 */
namespace ValvoTec.Model.IVS
{
    public enum BeardType
    {
        UNKNOWN = 0,
        NODISTI = 1,
        NOBEARD = 2,
        HAVEBEARD = 3,
    }
}
