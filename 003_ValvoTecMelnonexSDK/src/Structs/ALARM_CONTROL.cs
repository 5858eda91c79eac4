/*
 * Two 16-bit unsigned values, index then status, four bytes in all.
 */
namespace ValvoTec.MelnonexSDK.Structs
{
	public struct ALARM_CONTROL
	{
		public ushort index;

		public ushort status;
	}
}
