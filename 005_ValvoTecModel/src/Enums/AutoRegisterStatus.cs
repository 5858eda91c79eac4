/*
 * Auto-register state codes from 0 to 3, with Configured as 0 and therefore the unset value.
 */
namespace ValvoTec.Model.Enums
{
    public enum AutoRegisterStatus
    {
        Configured = 0,
        Active = 1,
        Inactive = 2,
        Error = 3
    }
}
