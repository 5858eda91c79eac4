/*
 * Import_UniqueAccountdevice is zero, so an unset ElasticType reads as an import.
 */
namespace ValvoTec.Core.Enums
{
    public enum ElasticType
    {
        Import_UniqueAccountdevice,
        Link_UniqueAccountdevice,
        Unlink_UniqueAccountdevice,
        Export_UniqueAccountdevice,
        Delete_UniqueAccountdevice,
        SMHUImportDevice
    }
}
