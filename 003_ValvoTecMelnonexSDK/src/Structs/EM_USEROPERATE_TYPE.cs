/*
 * Names user and group operations, numbered from zero in declaration order.
 */
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public enum EM_USEROPERATE_TYPE
    {
        /// <summary>
        /// Implicit values run 0 to 6, so DELETE_GROUP_EX is 0 and MODIFY_GROUP_EX is 6; reordering
        /// members changes them.
        /// </summary>
        DELETE_GROUP_EX,
        ADD_USER_EX,
        MODIFY_USER_EX,
        MODIFY_USER_PWD_EX,
        DELETE_USER_EX,
        ADD_GROUP_EX,
        MODIFY_GROUP_EX,
    }
}
