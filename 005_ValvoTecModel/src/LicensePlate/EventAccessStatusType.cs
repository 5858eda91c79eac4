/*
 * Plate event access outcomes, with NotConfigured as 0 and therefore the unset default.
 */
namespace ValvoTec.Model.LicensePlate
{
    public enum EventAccessStatusType
    {
        NotConfigured,
        AccessPermitted,
        AccessBlocked
    }
}
