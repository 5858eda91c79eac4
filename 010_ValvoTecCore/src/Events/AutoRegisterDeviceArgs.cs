/*
 * Event data for automatic device registration, carrying two lists of device ids: the devices that
 * connected and the devices whose connection failed. The constructor stores both lists as the
 * references it was given.
 */
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Events
{
    public class AutoRegisterDeviceArgs : EventArgs
    {
        public List<long> AutoRegisterConnectedDevicesId { get; set; }
        public List<long> AutoRegisterFailedConnectionDevicesId { get; set; }

        public AutoRegisterDeviceArgs(List<long> autoRegisterConnectedDevicesId, List<long> autoRegisterFailedConnectionDevicesId)
        {
            AutoRegisterConnectedDevicesId = autoRegisterConnectedDevicesId;
            AutoRegisterFailedConnectionDevicesId = autoRegisterFailedConnectionDevicesId;
        }
    }
}
