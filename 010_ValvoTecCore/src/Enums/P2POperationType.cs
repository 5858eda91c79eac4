/*
 * ConnectedP2P is zero and ConnectedRelay one; the four Lost members take 2 to 5.
 */
namespace ValvoTec.Core.Enums
{
    public enum P2POperationType
    {
        ConnectedP2P,
        ConnectedRelay,
        LostFailed,
        LostInterrupted,
        LostOffline,
        LostAuthFailed
    }
}
