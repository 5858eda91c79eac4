/*
 * Hair style codes, with 0 as unknown and five styles from 1 to 5.
 */
namespace ValvoTec.Model.IVS
{
    public enum HairStyleType
    {
        UNKNOWN = 0,
        LONG_HAIR = 1,
        SHORT_HAIR = 2,
        PONYTAIL = 3,
        UPDO = 4,
        BLOCKED = 5,
    }

}
