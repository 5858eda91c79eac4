/*
 * Modal view model contract for choosing channels from a device tree. It has a settable title and
 * a settable predicate that takes a channel list and returns a bool.
 */
using System;
using System.Collections.Generic;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface ISelectChannelModalViewModel : IModalViewModel
    {
        string Title { get; set; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        Func<List<Channel>, bool> ValidChannelFunction { get; set; }
    }
}
