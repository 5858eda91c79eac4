/*
 * Register is zero, so a default icon type is Register, not Empty.
 */
namespace ValvoTec.Core.Enums
{
    public enum NewsIconType
    {
        Register,
        Video,
        Empty
    }
}
