/*
 * Three-member enum: coax is 0, RS485 is 1 and both is 2.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_PTZ_CTRL_TYPE
	{
		PTZ_CTRL_COAX,
		PTZ_CTRL_RS485,
		PTZ_CTRL_BOTH
	}
}
