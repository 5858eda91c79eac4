/*
 * Access-control response outcome codes: Success is 0, and the failure kinds run from 1 to 5.
 */
namespace ValvoTec.Model.Enums
{
    public enum AccessControlResponseStatus
    {
        Success = 0,
        BadRequest = 1,
        InvalidSettings = 2,
        UnexpectedStatusCode = 3,
        ExpiredToken = 4,
        Failed = 5
    }
}
