/*
 * Managed layout of a user management block: dwSize, then rights, groups, users and extended
 * groups stored inline in arrays whose fixed lengths SizeConst sets.
 */
using System.Runtime.InteropServices;
using System;
using NetSDKCS;
namespace ValvoTec.MelnonexSDK.Structs
{
    public struct USER_MANAGE_INFO_NEW
    {
        public uint dwSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
        public OPR_RIGHT_NEW[] rightList;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public USER_GROUP_INFO_NEW[] groupList;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
        public USER_INFO_NEW[] userList;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public USER_GROUP_INFO_EX2[] groupListEx;
    }
}
