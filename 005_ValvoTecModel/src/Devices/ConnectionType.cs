/*
 * Connection kinds numbered 0 to 8; None is 6, not 0, so an unset value means IP.
 */
namespace ValvoTec.Model.Devices
{
    public enum ConnectionType
    {
        IP = 0,
        P2P = 1,
        Relay = 2,
        AutoRegister = 3,
        ExtraIP = 4,
        DNS = 5,
        None = 6,
        WanIP = 7,
        ServerIP = 8
    }
}
