/*
 * Has the same field order and types as SDK_ALARM_INPUTCONFIG, so both share one layout.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ALARM_IPCCONFIG
    {
        public bool bEnable;
        public int iSensorType;
        public SDK_EventHandler hEvent;
    }
}
