/*
 * Access-control status codes with explicit values, from Denied 0 to Unknown 3.
 */
namespace ValvoTec.Model.AccessControl
{
    public enum AcessControlStatusType
    {
        Denied = 0,
        Authorized = 1,
        Alarm = 2,
        Unknown = 3,
    }
}
