/*
 * Contract for a modal view model that holds a device, a title and a connection-test flag, plus
 * the device's firmware number and a nullable firmware date.
 */
using ValvoTec.Model.Devices;
using System;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceInformationModalViewModel : IModalViewModel
    {        
        string Title { get; set; }
        bool IsConnectionTest { get; set; }
        Device Device { get; set; }
        string DeviceFirmwareNumber { get; set; }
        DateTime? DeviceFirmwareDate { get; set; }
    }
}
