/*
 * Tri-state bag presence: 0 unknown, 1 no, 2 yes, so 0 is not "no".
 */
namespace ValvoTec.Model.IVS
{
    public enum HasBagType
    {
        UNKNOWN = 0,
        NO = 1,
        YES = 2,
    }

}
