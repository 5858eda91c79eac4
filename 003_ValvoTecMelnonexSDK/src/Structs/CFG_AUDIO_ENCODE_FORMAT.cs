/*
 * Six byte-sized ab flags come first, then the matching values in the same order, with compression
 * as a CFG_AUDIO_FORMAT.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_AUDIO_ENCODE_FORMAT
	{
		public byte abCompression;

		public byte abDepth;

		public byte abFrequency;

		public byte abMode;

		public byte abFrameType;

		public byte abPacketPeriod;

		public global::ValvoTec.MelnonexSDK.Structs.CFG_AUDIO_FORMAT emCompression;

		public int nDepth;

		public int nFrequency;

		public int nMode;

		public int nFrameType;

		public int nPacketPeriod;
	}
}
