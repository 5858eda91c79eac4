/*
 * Groups an enable flag, SDK_PlateDetectCfg parameters and an SDK_EventHandler.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
	public struct SDK_PlateDetect
	{
		public bool bEnable;

		public SDK_PlateDetectCfg stPlateParam;

		public SDK_EventHandler hEvent;
	}
}
