/*
 * Three byte-sized ab flags precede a rectangle, a color and three int values named like the
 * flags.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_COVER_INFO
	{
		public byte abBlockType;

		public byte abEncodeBlend;

		public byte abPreviewBlend;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_RECT stuRect;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_RGBA stuColor;

		public int nBlockType;

		public int nEncodeBlend;

		public int nPreviewBlend;
	}
}
