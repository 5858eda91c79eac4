/*
 * Declares the state of a modal that creates or edits a device: group choice, address and two
 * ports, credentials, auto-login and compatibility flags, serial number and nullable input and
 * output counts. TitleKey, IsEditing, IsCreating and DevicesToConnect are get-only, so only the
 * implementation sets them. Four Is...Enabled flags and SetConnectionFieldCommand sit alongside
 * the address fields, and commands save, synchronize, or add and continue.
 */
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using System.Collections.Generic;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceMenuWindowViewModel : IModalViewModel
    {
        List<DeviceGroup> DeviceGroups { get; set; }

        DeviceGroup SelectedGroup { get; set; }

        string Address { get; set; }

        int Port { get; set; }

        int WebPort { get; set; }

        string Name { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        bool AutoLogin { get; set; }

        bool CompatibilityMode { get; set; }

        string SerialNumber { get; set; }

        Device SelectedDevice { get; set; }

        /// <summary>
        /// Nullable, so each count here can be left unset, which is distinct from zero.
        /// </summary>
        int? VideoInput { get; set; }

        int? VideoOutput { get; set; }

        int? AlarmInput { get; set; }

        int? AlarmOutput { get; set; }

        string TitleKey { get; }

        bool IsEditing { get; }

        bool IsCreating { get; }

        long ID { get; set; }

        bool IsDeviceSynchronized { get; set; }

        bool IsSynchronizing { get; set; }

        bool IsMainIPEnabled { get; set; }

        bool IsDomainEnabled { get; set; }

        bool IsAlternativeIPEnabled { get; set; }

        bool IsCallazoCloudEnabled { get; set; }

        List<Device> DevicesToConnect { get; }

        ICommand AddAndContinueCommand { get; }

        ICommand SaveCommand { get; }

        ICommand SynchronizeCommand { get; }

        ICommand SetConnectionFieldCommand { get; }
    }
}
