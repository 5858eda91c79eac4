/*
 * Holds three int-plus-array pairs with 200 OPR_RIGHT, 50 USER_GROUP_INFO and 60 USER_INFO entries
 * inline, so the marshaled block is large.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnevelSDK.Structs;

public struct USER_MANAGE_INFO
{
	public int rigthNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 200)]
	public OPR_RIGHT[] rightList;

	public int groupNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
	public USER_GROUP_INFO[] groupList;

	public int userNum;

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
	public USER_INFO[] userList;
}
