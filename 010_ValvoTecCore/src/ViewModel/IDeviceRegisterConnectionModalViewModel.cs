using System.Timers;
using System.Windows;
using ValvoTec.Core.Services;
using ValvoTec.Core.Services.Factories;
using ValvoTec.Core.Languages;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Core.Enums;
using ValvoTec.Model.Enuns;
using ValvoTec.Model.Events;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Modal for a device registration connection; LoadDeviceInfo must be given the device before
    /// the modal is used.
    /// </summary>
    public interface IDeviceRegisterConnectionModalViewModel : IModalViewModel
    {
        void LoadDeviceInfo(Device device);
    }
}
