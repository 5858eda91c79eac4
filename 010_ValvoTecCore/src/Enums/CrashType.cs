/*
 * Kinds of crash; MainThread is zero, so it is the default value.
 */
namespace ValvoTec.Core.Enums
{
    public enum CrashType
    {
        MainThread,
        Unobserved,
        Unhandled,
        Initialization
    }
}
