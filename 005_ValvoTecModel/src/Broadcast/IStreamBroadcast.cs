/*
 * Contract for broadcasting a channel's stream; the key, alias, endpoint and resolution are
 * settable, but OutputAddress is read-only.
 */
using ValvoTec.Model.Devices;
namespace ValvoTec.Model.Broadcast
{
    public interface IStreamBroadcast
    {
        string AuthenticationKey { get; set; }
        Channel Channel { get; set; }
        string ServerAlias { get; set; }
        string EndPoint { get; set; }
        string HResolution { get; set; }
        string OutputAddress { get; }
    }
}
