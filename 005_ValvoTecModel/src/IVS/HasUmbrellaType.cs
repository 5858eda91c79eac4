/*
 * Tri-state umbrella presence: 0 unknown, 1 no, 2 yes, so 0 is not "no".
 */
namespace ValvoTec.Model.IVS
{
    public enum HasUmbrellaType
    {
        UNKNOWN = 0,
        NO = 1,
        YES = 2,
    }

}
