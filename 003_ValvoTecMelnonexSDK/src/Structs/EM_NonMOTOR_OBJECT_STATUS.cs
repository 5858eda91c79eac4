/*
 * NO and YES have no initializers, so they take 1 and 2 after UNKNOWN.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_NONMOTOR_OBJECT_STATUS
    {
        EM_NONMOTOR_OBJECT_STATUS_UNKNOWN = 0,
        EM_NONMOTOR_OBJECT_STATUS_NO,
        EM_NONMOTOR_OBJECT_STATUS_YES,
    }
}
