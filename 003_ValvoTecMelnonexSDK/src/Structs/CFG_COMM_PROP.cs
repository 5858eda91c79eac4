/*
 * Four one-byte fields, four bytes in all, in this order.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct CFG_COMM_PROP
	{
		public byte byDataBit;

		public byte byStopBit;

		public byte byParity;

		public byte byBaudRate;
	}
}
