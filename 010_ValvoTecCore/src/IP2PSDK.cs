/*
 * Declares a contract, with no logic of its own, for adding, swapping, testing, relaying and
 * deleting local ports mapped to a remote device identified by its id and uuid, plus a cleanup
 * call and a per-device activity check.
 */
namespace ValvoTec.Core
{
    public interface IP2PSDK
    {
        int AddWebPort(long deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort);
        int AddSDKPort(long deviceId, string uuid, ushort remotePort, ushort localPort);
        int SwapToSSLPort(long deviceId, string uuid, ushort remotePort, ushort localPort);
        void DeleteWebPort(long deviceId);
        void DeleteSDKPort(long deviceId, ushort port = 0);
        void DeleteOpenPort(ushort port);
        bool TestPortConnection(ushort port);
        bool RelayConnection(ushort port);
        void Cleanup();
        int AddHttpPort(long deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort, ushort webPort);
        void DeleteHttpPort();
        bool P2pIsActive(long deviceId);
    }
}
