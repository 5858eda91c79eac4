/*
 * Holds a bool, marshaled as a four-byte value by default, followed by an SDK_EventHandler struct.
 */
namespace ValvoTec.MelnevelSDK.Structs;

public struct SDK_VIDEOLOSSCONFIG
{
	public bool bEnable;

	public SDK_EventHandler hEvent;
}
