/*
 * How a virtual line is drawn: Automatic 0 or Manual 1.
 */
namespace ValvoTec.Model.Devices
{
    public enum VirtualLineDrawMode
    {
        Automatic = 0,
        Manual = 1
    }
}
