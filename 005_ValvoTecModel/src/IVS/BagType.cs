/*
 * Bag kind codes, with 0 as unknown and four bag kinds from 1 to 4.
 */
namespace ValvoTec.Model.IVS
{
    public enum BagType
    {
        UNKNOWN = 0,
        HANDBAG = 1,
        SHOULDERBAG = 2,
        KNAPSACK = 3,
        DRAWBARBOX = 4,
    }
}
