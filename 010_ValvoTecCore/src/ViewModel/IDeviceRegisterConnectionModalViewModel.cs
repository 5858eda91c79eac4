/*
 * Declares a modal whose only added member loads a Device's details into it.
 */
using System.Timers;
using System.Windows;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Core.Enums;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceRegisterConnectionModalViewModel : IModalViewModel
    {
        void LoadDeviceInfo(Device device);
    }
}
