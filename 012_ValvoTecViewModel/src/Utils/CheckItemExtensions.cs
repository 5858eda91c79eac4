using System.Collections.Generic;
using System.Linq;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;

namespace ValvoTec.ViewModel
{
    public static class CheckItemExtensions
    {
        /// <summary>
        /// One check item per channel of the device, ticked where the list holds the channel's number.
        /// </summary>
        public static List<CheckItem<int>> FillCheckItem(this List<int> numbers, Device device)
        {
            return (device?.Channels ?? new List<Channel>()).Select(c => new CheckItem<int>(c.Number, numbers?.Contains(c.Number) == true)).ToList();
        }
    }
}
