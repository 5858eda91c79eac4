/*
 * Kinds of data and connection events; Create is zero, so an unset value reads as Create, not as
 * an error.
 */
namespace ValvoTec.Core.Enums
{
    public enum DataOperationType
    {
        Create,
        Update,
        Delete,
        Import,
        Connected,
        Disconnect,
        ConnectionLost,
        ConnectionRestored,
        ParameterError,
        GDPRIncompatibility,
        AuthError,
        Offline,
        UnsupportedConnection,
        SerialNumberMismatch
    }
}
