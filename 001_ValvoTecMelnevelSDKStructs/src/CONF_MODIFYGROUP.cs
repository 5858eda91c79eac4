/*
 * Pairs an inline 32-char group name with the group record that follows it.
 */
using System.Runtime.InteropServices;
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct CONF_MODIFYGROUP
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public char[] GroupName;
        public USER_GROUP_INFO Group;
    }
}
