/*
 * Values are explicit, 0 to 3; Close (1) has no WPF WindowState counterpart.
 */
namespace ValvoTec.Core.Enums
{
    public enum RegularWindowStateType
    {
        Normal = 0,
        Close = 1,
        Minimize = 2,
        Maximize = 3
    }
}
