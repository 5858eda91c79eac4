/*
 * Sex attribute codes: 0 unknown, 1 man, 2 woman.
 */
namespace ValvoTec.Model.IVS
{
    public enum SexType
    {
        UNKNOWN = 0,
        MAN = 1,
        WOMAN = 2,

    }
}
