/*
 * Open is zero, so a default status reads as open, not closed.
 */
namespace ValvoTec.Core.Enums
{
    public enum WebsocketListeningStatus
    {
        Open,
        Connecting,
        Listening,
        Closed,
        WebsocketError,
        GenericError
    }
}
