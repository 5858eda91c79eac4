/*
 * Address kinds: LocalIP 0, PublicIP 1, Other 2.
 */
namespace ValvoTec.Model.Devices
{
    public enum DeviceAddressType
    {
        LocalIP = 0,
        PublicIP = 1,
        Other = 2
    }
}
