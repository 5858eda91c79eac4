/*
 * Linked is zero, so a default status reads as linked.
 */
namespace ValvoTec.Core.Enums
{
    public enum UniqueAccountConnectionStatus
    {
        Linked,
        NotLinked,
        InvalidAuthentication,
        AuthenticationFailed
    }
}
