/*
 * Declares a modal that edits the checked devices together and saves them with one command.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IEditingMultipleDevicesModalViewModel : IModalViewModel
    {
        List<Device> DevicesChecked { get; set; }
        ICommand SaveCommand { get; }
    }
}
