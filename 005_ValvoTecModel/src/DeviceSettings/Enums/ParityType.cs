/*
 * Parity modes None 0 to Space 4, in the same order as System.IO.Ports.Parity.
 */
namespace ValvoTec.Model.DeviceSettings.Enums
{
    public enum ParityType
    {
        None,
        Odd,
        Even,
        Mark,
        Space
    }
}
