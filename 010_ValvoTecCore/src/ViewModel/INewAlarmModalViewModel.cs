/*
 * Declares the contract for a stepped alarm modal with a settable SelectedStep beside next and
 * back commands. The alarm has a type, name, description and group, a list of diary control view
 * models, and an observable list of BaseAction items. Channel and alarm channel trees are exposed,
 * and several get-only flags report editing, saving and source state.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface INewAlarmModalViewModel : IModalViewModel
    {
        Alarm SelectedAlarm { get; set; }
        string SelectedAlarmGroup { get; set; }
        List<IDiaryControlViewModel> DiaryControlViewModels { get; set; }
        List<AlarmType> AlarmTypes { get; set; }
        ObservableCollection<BaseAction> AlarmActions { get; set; }
        AlarmType SelectedAlarmType { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        IDeviceTreeViewModel<AlarmChannel> AlarmTreeViewModel { get; }
        int SelectedStep { get; set; }
        string TitleKey { get; }
        bool IsEditing { get; }
        bool IsAlarmChannelSource { get; }
        bool IsDeviceSource { get; }
        bool IsDeviceOnlySource { get; }
        bool IsSaving { get; }

        ICommand NewActionCommand { get; }
        ICommand DeleteActionCommand { get; }
        ICommand ConfirmCommand { get; }
        ICommand NextStepCommand { get; }
        ICommand BackStepCommand { get; }
        ICommand TimePlanSetupCommand { get; }

        /// <summary>
        /// The only method member; it maps an AlarmType to a string category.
        /// </summary>
        string GetTypeCategory(AlarmType type);
    }
    #endregion
}
