/*
 * Coat sleeve codes: 0 unknown, 1 long sleeve, 2 COTTA.
 */
namespace ValvoTec.Model.IVS
{
    public enum CoatType
    {
        UNKNOWN = 0,
        LONG_SLEEVE = 1,
        COTTA = 2,
    }
}
