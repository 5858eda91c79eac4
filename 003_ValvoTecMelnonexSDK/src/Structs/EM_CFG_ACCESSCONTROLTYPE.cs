/*
 * Lists access control modes with explicit values from NULL at 0 to CLOSEALWAYS at 5, so
 * reordering members keeps each number.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_CFG_ACCESSCONTROLTYPE
    {
        EM_CFG_ACCESSCONTROLTYPE_NULL = 0,
        EM_CFG_ACCESSCONTROLTYPE_AUTO = 1,
        EM_CFG_ACCESSCONTROLTYPE_OPEN = 2,
        EM_CFG_ACCESSCONTROLTYPE_CLOSE = 3,
        EM_CFG_ACCESSCONTROLTYPE_OPENALWAYS = 4,
        EM_CFG_ACCESSCONTROLTYPE_CLOSEALWAYS = 5,
    }
}
