/*
 * Holds a list of alarm outputs. Setting the list pushes it into the alarm tree as its checked
 * channels. ConfirmCommand reads the tree's checked channels back into the list and then closes
 * the modal with true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// Chooses alarm outputs in the alarm tree (AlarmSelectorView): those given come checked.
    /// </summary>
    public class AlarmSelectorViewModel : ModalViewModelBase
    {
        private List<AlarmChannel> _selectedAlarms = new List<AlarmChannel>();

        public AlarmSelectorViewModel(IViewManager viewManager, IDeviceTreeViewModel<AlarmChannel> alarmTreeViewModel) : base(viewManager)
        {
            AlarmTreeViewModel = alarmTreeViewModel;
            Children.Add(alarmTreeViewModel);
        }

        public IDeviceTreeViewModel<AlarmChannel> AlarmTreeViewModel { get; }

        public List<AlarmChannel> SelectedAlarms
        {
            get => _selectedAlarms;
            set
            {
                // A null value becomes an empty list. The tree gets its own copy, so checking
                // boxes in the tree leaves this list alone until Confirm.
                _selectedAlarms = value ?? new List<AlarmChannel>();
                if (AlarmTreeViewModel != null)
                    AlarmTreeViewModel.SelectedChannels = _selectedAlarms.ToList();
                OnPropertyChanged();
            }
        }

        public ICommand ConfirmCommand => new DelegateCommand(o =>
        {
            // On confirm the tree's checked channels replace the list; with no tree or a null
            // selection, the earlier list stays.
            _selectedAlarms = AlarmTreeViewModel?.SelectedChannels?.ToList() ?? _selectedAlarms;
            _viewManager.CloseModal(this, true);
        });
    }
}
