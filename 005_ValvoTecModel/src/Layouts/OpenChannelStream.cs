using ValvoTec.Model.Devices;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// How a channel of a layout cell is opened; stored in the cell's own row.
    /// </summary>
    public class OpenChannelStream
    {
        public VirtualLineDrawMode VirtualLineDrawMode { get; set; }
    }
}
