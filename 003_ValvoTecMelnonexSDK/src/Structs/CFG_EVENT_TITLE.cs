/*
 * Title record: a 64-char text buffer, then a CFG_POLYGON position, a CFG_SIZE, and front and back
 * CFG_RGBA colors.
 */
using System.Runtime.InteropServices;

namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_EVENT_TITLE
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public char[] szText;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_POLYGON stuPoint;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_SIZE stuSize;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_RGBA stuFrontColor;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_RGBA stuBackColor;
	}
}
