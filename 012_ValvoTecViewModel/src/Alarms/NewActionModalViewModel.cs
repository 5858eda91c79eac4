/*
 * Collects alarm actions into CreatedActions for the alarm modal that opened it, which reads that
 * list in its callback. Choosing an action type builds a fresh, blank Action of the matching
 * class. SaveAndContinue and Save both check the action and add it; the first then starts another
 * blank action of the same type, and the second closes the modal with true. Device actions are
 * expanded into one copy per selected channel, taken from the alarm-output tree for RunAlarm and
 * from the device tree for every other type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// Makes the actions of an alarm. The action of the chosen type is edited in Action; one on
    /// channels or alarm outputs is made once for each one chosen in the trees.
    /// </summary>
    public class NewActionModalViewModel : ModalViewModelBase, INewActionModalViewModel
    {
        private readonly IEmailService _emailService;
        private INewAlarmModalViewModel _parent;
        /// <summary>
        /// Starts empty, and grows only through Add.
        /// </summary>
        private List<BaseAction> _createdActions = new List<BaseAction>();
        private List<AlarmActionType> _alarmActionTypes;
        private AlarmActionType _selectedAlarmActionType;
        private BaseAction _action;

        public NewActionModalViewModel(IViewManager viewManager, IEmailService emailService, IDeviceTreeViewModel<Channel> deviceTreeViewModel, IDeviceTreeViewModel<AlarmChannel> alarmTreeViewModel)
            : base(viewManager)
        {
            _emailService = emailService;
            DeviceTreeViewModel = deviceTreeViewModel;
            AlarmTreeViewModel = alarmTreeViewModel;
            Children.AddRange(new IViewModelBase[] { deviceTreeViewModel, alarmTreeViewModel });
            // NoActionSelected is left out of the choices, so picking from the list always yields
            // a non-null Action.
            AlarmActionTypes = Enum.GetValues(typeof(AlarmActionType)).Cast<AlarmActionType>().Where(t => t != AlarmActionType.NoActionSelected).ToList();
        }

        public INewAlarmModalViewModel Parent
        {
            get => _parent;
            set { _parent = value; OnPropertyChanged(); }
        }

        public List<BaseAction> CreatedActions
        {
            get => _createdActions;
            set { _createdActions = value; OnPropertyChanged(); }
        }

        public List<AlarmActionType> AlarmActionTypes
        {
            get => _alarmActionTypes;
            set { _alarmActionTypes = value; OnPropertyChanged(); }
        }

        public AlarmActionType SelectedAlarmActionType
        {
            get => _selectedAlarmActionType;
            set
            {
                _selectedAlarmActionType = value;
                OnPropertyChanged();
                Action = NewAction(value);
            }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public IDeviceTreeViewModel<AlarmChannel> AlarmTreeViewModel { get; }

        public BaseAction Action
        {
            get => _action;
            set { _action = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Keeps the action and leaves the modal open for another.
        /// </summary>
        public ICommand SaveAndContinueCommand => new DelegateCommand(o =>
        {
            // A new instance replaces the one just added, so editing the next action cannot change
            // the one already in CreatedActions.
            if (Add())
                Action = NewAction(SelectedAlarmActionType);
        });

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            if (Add())
                _viewManager.CloseModal(this, true);
        });

        public ICommand TestEmailCommand => new DelegateCommand(async o =>
        {
            if (!(Action is EmailAction email))
                return;
            try
            {
                // Any exception from the test is reported as a failed test; actions that are not
                // e-mails skip the test.
                await _emailService.TestEmail(email);
                _viewManager.ShowSuccessModal("TEST_EMAIL", "TEST_EMAIL_SUCCESS");
            }
            catch (Exception)
            {
                _viewManager.ShowErrorModal("TEST_EMAIL", "TEST_EMAIL_FAIL");
            }
        });

        private static BaseAction NewAction(AlarmActionType type)
        {
            BaseAction action;
            switch (type)
            {
                case AlarmActionType.SendEmail: action = new EmailAction(); break;
                case AlarmActionType.RunPtzPreset: action = new PtzPresetAction(); break;
                case AlarmActionType.PlaySound: action = new PlaySoundAction(); break;
                case AlarmActionType.CustomMessage: action = new CustomMessageAction(); break;
                case AlarmActionType.NoActionSelected: return null;
                // Every other type, RunAlarm among them, becomes a plain DeviceAction that Add
                // later copies for each channel.
                default: action = new DeviceAction(); break;
            }
            action.AlarmActionType = type;
            return action;
        }

        /// <summary>
        /// An action on devices needs a channel (an alarm output to run an alarm); an e-mail needs
        /// an address, a message its text.
        /// </summary>
        private bool Add()
        {
            if (Action == null)
                return false;
            List<BaseAction> made;
            // PtzPresetAction derives from DeviceAction, so presets take this branch too.
            if (Action is DeviceAction deviceAction)
            {
                // Channels with no Device are dropped. Example: channels 1 and 3 of one camera
                // give two copies with ChannelNumber 1 and 3, sharing the template's type and
                // Duration.
                var targets = Action.AlarmActionType == AlarmActionType.RunAlarm
                    ? (AlarmTreeViewModel?.SelectedChannels ?? new List<AlarmChannel>()).Where(a => a.Device != null).Select(a => (a.Device, a.Number))
                    : (DeviceTreeViewModel?.SelectedChannels ?? new List<Channel>()).Where(c => c.Device != null).Select(c => (c.Device, c.Number));
                made = targets.Select(t => (BaseAction)Copy(deviceAction, t.Device, t.Number)).ToList();
            }
            else
            {
                made = new List<BaseAction> { Action };
            }
            // The check runs after the expansion, so a device action with nothing selected yields
            // an empty list. It is then refused, like an e-mail without an address or a message
            // without text.
            if (!made.Any() || (Action is EmailAction email && string.IsNullOrWhiteSpace(email.EmailAddress)) || (Action is CustomMessageAction message && string.IsNullOrWhiteSpace(message.CustomMessage)))
            {
                _viewManager.ShowWarningMessageModal("Warning", "ActionIncomplete");
                return false;
            }
            // Nothing is added when the check fails, so a refused action leaves CreatedActions
            // unchanged.
            CreatedActions.AddRange(made);
            return true;
        }

        private static DeviceAction Copy(DeviceAction action, Device device, int number)
        {
            // Besides the fields set below, only Preset is taken from a PTZ template; each copy is
            // a new object bound to one device and channel.
            var copy = action is PtzPresetAction preset ? new PtzPresetAction { Preset = preset.Preset } : new DeviceAction();
            copy.AlarmActionType = action.AlarmActionType;
            copy.Duration = action.Duration;
            copy.Device = device;
            copy.DeviceId = device.Id;
            copy.ChannelNumber = number;
            return copy;
        }
    }
}
