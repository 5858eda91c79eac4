/*
 * Updated is zero, so a default check result reads as up to date.
 */
namespace ValvoTec.Core.Enums
{
    public enum FirmwareStatusCheck
    {
        Updated,
        Outdated,
        FailedToVerify
    }
}
