/*
 * Failure is zero and Success one, so a default means Failure.
 */
namespace ValvoTec.Core.Enums
{
    public enum ReturnMessageType
    {
        Failure,
        Success,
        Error,
        AlreadyDone,
        Other
    }
}
