/*
 * Reads a device's firmware string through the device service and splits it into a firmware number
 * and a firmware date for a modal view. Both setters raise change notifications so bound views
 * refresh.
 */
using System;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;

using ValvoTec.Core;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel
{
    public class DeviceInformationModalViewModel : ModalViewModelBase, IDeviceInformationModalViewModel
    {
        private readonly IDeviceService _deviceService;
        private string _deviceFirmwareNumber;
        private DateTime? _deviceFirmwareDate;

        public string Title { get; set; }

        public bool IsConnectionTest { get; set; }

        public Device Device { get; set; }

        public string DeviceFirmwareNumber
        {
            get { return _deviceFirmwareNumber; }
            set
            {
                _deviceFirmwareNumber = value;
                this.OnPropertyChanged("DeviceFirmwareNumber");
            }
        }

        public DateTime? DeviceFirmwareDate
        {
            get { return _deviceFirmwareDate; }
            set
            {
                _deviceFirmwareDate = value;
                this.OnPropertyChanged("DeviceFirmwareDate");
            }
        }

        public DeviceInformationModalViewModel(IViewManager viewManager, IDeviceService deviceService, string title, bool connectionTest, Device device)
            : base(viewManager)
        {
            // Set properties
            _deviceService = deviceService;
            Title = title;
            IsConnectionTest = connectionTest;
            Device = device;

            // The firmware text is read once here. The number is the part before the first comma,
            // and the date is the part between the first and second colon, so "A,B:C" gives number
            // "A" and date text "C".
            string deviceFW = _deviceService.GetDeviceFirmwareVersion(device);
            DeviceFirmwareNumber = Parser(deviceFW, 0, ',');
            string deviceDate = Parser(deviceFW, 1, ':');
            try
            {
                // Unreadable text, including the empty string Parser returns when there is no
                // colon, throws and leaves the date null.
                DeviceFirmwareDate = Convert.ToDateTime(deviceDate);
            }
            catch (Exception)
            {
                DeviceFirmwareDate = null;
            }

        }

        /// <summary>
        /// Returns the zero-based index-th piece of source split on separator. It returns an empty
        /// string when source is null, empty, not longer than index, or has too few pieces.
        /// </summary>
        private string Parser(string source, int index, char separator)
        {
            string result = "";
            if (!string.IsNullOrEmpty(source) && source.Length > index)
            {
                string[] parts = source.Split(separator);
                if (parts.Length > index)
                {
                    result = parts[index];
                }
            }
            return result;
        }

    }
}
