/*
 * Access-control state codes, with Inactive as 0 so an unset value reads as Inactive.
 */
namespace ValvoTec.Model.Enums
{
    public enum AccessControlStatus
    {
        Inactive = 0,
        Active = 1,
        Failed = 2
    }
}
