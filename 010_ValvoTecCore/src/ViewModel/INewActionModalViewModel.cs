/*
 * Declares the contract for a modal that creates alarm actions, holding a settable reference to
 * its parent INewAlarmModalViewModel and a list of created BaseAction items. An action type is
 * chosen from AlarmActionTypes, and targets come from two trees, one of channels and one of alarm
 * channels.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface INewActionModalViewModel : IModalViewModel
    {
        INewAlarmModalViewModel Parent { get; set; }
        List<BaseAction> CreatedActions { get; set; }
        List<AlarmActionType> AlarmActionTypes { get; set; }
        AlarmActionType SelectedAlarmActionType { get; set; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        IDeviceTreeViewModel<AlarmChannel> AlarmTreeViewModel { get; }
        ICommand SaveAndContinueCommand { get; }
        ICommand SaveCommand { get; }
        ICommand TestEmailCommand { get; }
        BaseAction Action { get; set; }
    }
    #endregion
}
