/*
 * Access direction codes: In 0, Out 1, Unknown 2.
 */
namespace ValvoTec.Model.AccessControl
{
    public enum AccessDirectionType
    {
        In = 0,
        Out = 1,
        Unknown = 2,
    }
}
