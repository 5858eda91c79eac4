/*
 * Alarm output contact types NO and NC, numbered 0 and 1.
 */
using System.Xml.Serialization;

namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum AlarmOutputType
    {
        NO = 0,
        NC = 1
    }
}
