/*
 * Clothing pattern codes, with 0 as unknown and five patterns from 1 to 5.
 */
namespace ValvoTec.Model.IVS
{
    public enum ClothesPatternType
    {
        UNKNOWN = 0,
        PURE = 1,
        STRIPE = 2,
        PATTERN = 3,
        GAP = 4,
        LATTICE = 5,
    }

}
