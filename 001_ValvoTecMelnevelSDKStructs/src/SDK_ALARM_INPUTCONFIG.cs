/*
 * An enable flag marshaled as a four-byte BOOL, a sensor type and an event handler record.
 */
namespace ValvoTec.MelnevelSDK.Structs
{
    public struct SDK_ALARM_INPUTCONFIG
    {
        public bool bEnable;
        public int iSensorType;
        public SDK_EventHandler hEvent;
    }
}
