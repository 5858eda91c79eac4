using System.Runtime.InteropServices;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK.Structs
{
	/// <summary>
	/// 获取矩阵通道编号列表输入
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct DH_IN_MATRIX_GET_CAMERAS
	{
		/// <summary>
		/// 结构体大小
		/// </summary>
		public uint dwSize;
	}
}
