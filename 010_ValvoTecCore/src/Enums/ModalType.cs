/*
 * Message is zero, so a default ModalType is a plain message.
 */
namespace ValvoTec.Core.Enums
{
    public enum ModalType
    {
        Message,
        Confirmation,
        Alert,
        Error,
        DeviceSuccess,
        DeviceError,
        Success
    }
}
