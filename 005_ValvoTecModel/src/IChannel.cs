/*
 * Channel contract: the Device it belongs to and its Number on that device.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Model
{
   public interface IChannel
{
    Device Device { get; set; }
    int Number { get; set; }
    }
}
