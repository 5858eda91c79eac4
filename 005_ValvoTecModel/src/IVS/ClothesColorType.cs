/*
 * Clothing colour codes with explicit values: 0 is unknown, and eleven colours take 1 through 11.
 */
namespace ValvoTec.Model.IVS
{
    public enum ClothesColorType
    {
        UNKNOWN = 0,
        WHITE = 1,
        ORANGE = 2,
        PINK = 3,
        BLACK = 4,
        RED = 5,
        YELLOW = 6,
        GRAY = 7,
        BLUE = 8,
        GREEN = 9,
        PURPLE = 10,
        BROWN = 11,
    }
}
