/*
 * Groups two integer constants, 4 and 8, under one enum type.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public enum SDK_MAXDISK
    {
        SDK_MAX_DRIVER_PER_DISK = 4,
        SDK_MAX_DISK_PER_MACHINE = 8
    }
}
