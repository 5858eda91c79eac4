/*
 * Stepped modal contract for a StreamBroadcast, with a Channel device tree, a settable
 * SelectedStep and next and back commands; UpdateFormData is its only method.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.Devices;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface INewBroadcastModalViewModel : IModalViewModel
    {
        StreamBroadcast SelectedBroadcast { get; set; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        int SelectedStep { get; set; }
        string TitleKey { get; }
        bool IsEditing { get; }

        void UpdateFormData();

        ICommand NextStepCommand { get; }
        ICommand BackStepCommand { get; }
    }
    #endregion
}
