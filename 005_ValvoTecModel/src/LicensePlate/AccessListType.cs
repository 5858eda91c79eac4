/*
 * Plate list kinds, with Blacklist as 0 and therefore the unset default.
 */
namespace ValvoTec.Model.LicensePlate
{
    public enum AccessListType
    {
        Blacklist,
        Whitelist
    }
}
