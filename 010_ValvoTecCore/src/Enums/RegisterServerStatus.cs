/*
 * Active is zero, so a default status reads as active.
 */
namespace ValvoTec.Core.Enums
{
    public enum RegisterServerStatus
    {
        Active,
        Inactive,
        InvalidIp,
        PortInUse,
        NetworkError
    }
}
