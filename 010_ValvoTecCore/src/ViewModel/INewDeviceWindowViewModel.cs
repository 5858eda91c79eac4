/*
 * Declares the contract for a modal view model that edits one device's connection data: address,
 * ports, credentials, group choice and nullable channel counts. It also carries read-only state
 * flags and four commands for the view to bind. Every data member is a plain property, so the
 * interface sets no order of calls.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface INewDeviceWindowViewModel : IModalViewModel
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
        /// These four counts are nullable ints, so "no value" is a legal state distinct from zero.
        /// </summary>
        int? VideoInput { get; set; }
        int? VideoOutput { get; set; }
        int? AlarmInput { get; set; }
        int? AlarmOutput { get; set; }
        string TitleKey { get; }
        /// <summary>
        /// IsEditing and IsCreating are both get-only and independent here, so the contract alone
        /// does not tie one to the other.
        /// </summary>
        bool IsEditing { get; }
        bool IsCreating { get; }
        long ID { get; set; }
        bool IsDeviceSynchronized { get; set; }
        bool IsSynchronizing { get; set; }
        List<Device> DevicesToConnect { get; }

        ICommand AddAndContinueCommand { get; }
        ICommand AddCommand { get; }
        ICommand SaveCommand { get; }
        ICommand SynchronizeCommand { get; }
    }
}
