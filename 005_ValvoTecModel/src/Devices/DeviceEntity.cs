/*
 * Pairs a numeric Id with a Password string and has no logic.
 */
namespace ValvoTec.Model.Devices
{
    public class DeviceEntity
    {
        public long Id { get; set; }
        public string Password { get; set; }
    }
}
