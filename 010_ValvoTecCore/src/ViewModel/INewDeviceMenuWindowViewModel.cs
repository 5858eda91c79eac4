/*
 * Contract for a modal view model that creates or edits a device. It binds a group selection,
 * address, ports, credentials, name, serial number, auto-login and compatibility options, and
 * channel counts, and offers save, add-and-continue and synchronize commands.
 */
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface INewDeviceMenuWindowViewModel : IModalViewModel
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
        /// The four input and output counts are nullable, so each may be left unset.
        /// </summary>
        int? VideoInput { get; set; }
        int? VideoOutput { get; set; }
        int? AlarmInput { get; set; }
        int? AlarmOutput { get; set; }
        /// <summary>
        /// TitleKey, IsEditing and IsCreating are get-only, so callers read them but cannot set
        /// them through this interface.
        /// </summary>
        string TitleKey { get; }
        bool IsEditing { get; }
        bool IsCreating { get; }
        long ID { get; set; }
        bool IsDeviceSynchronized { get; set; }
        bool IsSynchronizing { get; set; }

        /// <summary>
        /// Only the list reference is get-only; since it is a List&lt;T&gt;, its items can still be
        /// added or removed.
        /// </summary>
        List<Device> DevicesToConnect { get; }

        ICommand AddAndContinueCommand { get; }
        ICommand SaveCommand { get; }
        ICommand SynchronizeCommand { get; }
    }
}
