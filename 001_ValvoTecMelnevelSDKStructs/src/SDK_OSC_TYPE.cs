/*
 * Four-member enum numbered 0 to 3, with OSC_TYPE_ALL as the last value, 3.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public enum SDK_OSC_TYPE
	{
		OSC_TYPE_ABANDUM,
		OSC_TYPE_OBJSTOLEN,
		OSC_TYPE_NOPARKING,
		OSC_TYPE_ALL
	}
}
