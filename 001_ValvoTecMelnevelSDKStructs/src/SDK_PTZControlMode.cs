/*
 * Wraps one int control mode value, 4 bytes natively.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PTZControlMode
	{
		public int ctrlMode;
	}
}
