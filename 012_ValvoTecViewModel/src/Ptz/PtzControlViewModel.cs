/*
 * Turns the buttons of a PTZ panel into PtzOperation values and sends them, one at a time and in
 * order, to the selected channel through the device service. Choosing a channel reads it again
 * from the store to fill the preset and tour lists, and saving or deleting a preset changes both
 * the device and that store. Every command goes through Send and Execute, which fill in the speed
 * and the mouse-simulator state, record the operation in PtzOperation and append it to the _sent
 * chain. Arrow releases, preset deletes and later commands therefore follow what was sent before
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Ptz
{
    /// <summary>
    /// The PTZ panel of the live view: moves, presets, tours, scans, patterns and the OSD menu of
    /// the selected channel, each sent to its device through the device service.
    /// </summary>
    public class PtzControlViewModel : ViewModelBase, IPtzControlViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly IDeviceService _deviceService;
        private Channel _selectedChannel;
        /// <summary>
        /// The OSD menu and the preset settings start hidden, and the other modes start off.
        /// </summary>
        private bool _isNotShowingOsdMenu = true, _isNotShowingPresetSettings = true, _isScanning, _isShowingPanoramicMode;
        private bool _isRecordingPattern, _isShowingRecordedPattern, _isShowingTour, _isMouseSimulatorActivated, _is3dPositionActivated;
        /// <summary>
        /// Tail of the queue of device calls: each operation continues from it, and it starts
        /// completed so the first runs at once.
        /// </summary>
        private Task _sent = Task.CompletedTask;

        public PtzControlViewModel(IViewManager viewManager, IDeviceService deviceService)
        {
            _viewManager = viewManager;
            _deviceService = deviceService;
        }

        #region Properties
        public Device SelectedDevice { get; set; }
        public Channel SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                // The channel is set before the lists are rebuilt, so the reads below use the new
                // value.
                Set(ref _selectedChannel, value);
                SelectedDevice = value?.Device;
                // The tours as stored, with the presets their steps go to: a channel read with its device comes without them.
                var stored = value == null ? null : _deviceService.GetChannelById(value.Id);
                // Presets come from the stored channel, else from the one given, else none, while
                // tours come only from the stored one; a null channel gives two empty lists.
                PtzPresetList = new ObservableCollection<PtzPreset>(stored?.PtzPresets ?? value?.PtzPresets ?? new List<PtzPreset>());
                PtzTourList = new ObservableCollection<PtzTour>(stored?.PtzTours ?? new List<PtzTour>());
                // "Ronda" hands the cell's channel to the device, which looks the tour up on it.
                if (stored != null)
                    value.PtzTours = stored.PtzTours;
                OnPropertyChanged(nameof(PtzPresetList));
                OnPropertyChanged(nameof(PtzTourList));
                // Both flags follow SelectedChannel, so they are raised with every change of it.
                OnPropertyChanged(nameof(AdvancedCommandsEnabled));
                OnPropertyChanged(nameof(AdvancedCommandsDisabled));
            }
        }
        public PtzOperation PtzOperation { get; set; } = new PtzOperation();
        public PtzAdvancedOperationTypes SelectedPtzAdvancedOperation { get; set; }
        public bool IsNotShowingOsdMenu { get => _isNotShowingOsdMenu; set => Set(ref _isNotShowingOsdMenu, value); }
        /// <summary>
        /// Sent with every operation, and 5 until changed.
        /// </summary>
        public ushort Velocity { get; set; } = 5;
        /// <summary>
        /// Every value of PtzAdvancedOperationTypes, in the enum's order.
        /// </summary>
        public List<PtzAdvancedOperationTypes> PtzAdvancedOperations { get; set; } = Enum.GetValues(typeof(PtzAdvancedOperationTypes)).Cast<PtzAdvancedOperationTypes>().ToList();
        public bool IsNotShowingPresetSettings { get => _isNotShowingPresetSettings; set => Set(ref _isNotShowingPresetSettings, value); }
        public bool IsScanning { get => _isScanning; set => Set(ref _isScanning, value); }
        public bool IsShowingPanoramicMode { get => _isShowingPanoramicMode; set => Set(ref _isShowingPanoramicMode, value); }
        public bool IsRecordingPattern { get => _isRecordingPattern; set => Set(ref _isRecordingPattern, value); }
        public bool IsShowingRecordedPattern { get => _isShowingRecordedPattern; set => Set(ref _isShowingRecordedPattern, value); }
        /// <summary>
        /// Pattern numbers 1 to 5 to choose from, and SelectedPattern starts at 1.
        /// </summary>
        public List<ushort> PatternsList { get; set; } = new List<ushort> { 1, 2, 3, 4, 5 };
        public ObservableCollection<PtzPreset> PtzPresetList { get; set; } = new ObservableCollection<PtzPreset>();
        public string PresetNameWaterMark { get; set; } = "PresetName";
        public string PresetName { get; set; }
        public ObservableCollection<PtzTour> PtzTourList { get; set; } = new ObservableCollection<PtzTour>();
        public PtzPreset SelectedPtzPreset { get; set; }
        public PtzTour SelectedPtzTour { get; set; }
        public ushort SelectedPattern { get; set; } = 1;
        public bool IsShowingTour { get => _isShowingTour; set => Set(ref _isShowingTour, value); }
        public bool IsMouseSimulatorActivated { get => _isMouseSimulatorActivated; set => Set(ref _isMouseSimulatorActivated, value); }
        public bool IsArrowButtonPressed { get; set; }
        public bool Is3dPositionActivated { get => _is3dPositionActivated; set => Set(ref _is3dPositionActivated, value); }
        public bool OsdConfirmActivated { get; set; }
        public bool IsMouseOver3DPosition { get; set; }
        public bool AdvancedCommandsEnabled => SelectedChannel != null;
        public bool AdvancedCommandsDisabled => !AdvancedCommandsEnabled;
        /// <summary>
        /// PatternRecording takes the selected pattern on both start and stop of recording, while
        /// ChannelRecordingPattern holds the channel only while recording.
        /// </summary>
        public ushort PatternRecording { get; private set; }
        public Channel ChannelRecordingPattern { get; private set; }
        #endregion

        #region Commands
        /// <summary>
        /// Each move starts on press and runs until IsNotArrowButtonPressedCommand sends its stop;
        /// a new command object is built on every read.
        /// </summary>
        public ICommand LeftCommand => Move(PtzCommand.Left);
        public ICommand RightCommand => Move(PtzCommand.Right);
        public ICommand UpCommand => Move(PtzCommand.Up);
        public ICommand DownCommand => Move(PtzCommand.Down);
        public ICommand LeftUpCommand => Move(PtzCommand.LeftUp);
        public ICommand LeftDownCommand => Move(PtzCommand.LeftDown);
        public ICommand RightUpCommand => Move(PtzCommand.RightUp);
        public ICommand RightDownCommand => Move(PtzCommand.RightDown);
        public ICommand ZoomInCommand => Move(PtzCommand.ZoomIn);
        public ICommand ZoomOutCommand => Move(PtzCommand.ZoomOut);
        /// <summary>
        /// The arrow button is let go: the move it started stops.
        /// </summary>
        public ICommand IsNotArrowButtonPressedCommand => new DelegateCommand(o =>
        {
            // Without a press first, a release sends nothing, so a second release sends no second
            // stop.
            if (!IsArrowButtonPressed)
                return;
            IsArrowButtonPressed = false;
            // The stop repeats PtzOperation.Command, the command of the last operation Execute
            // took, with IsStart false.
            Send(PtzOperation.Command, false);
        });
        public ICommand ShowOsdMenuCommand => new DelegateCommand(o => IsNotShowingOsdMenu = !IsNotShowingOsdMenu);
        public ICommand OpenMenuCommand => new DelegateCommand(o => Send(PtzCommand.OpenMenu));
        public ICommand CloseMenuCommand => new DelegateCommand(o => Send(PtzCommand.CloseMenu));
        /// <summary>
        /// OsdConfirmActivated is set before the confirm is sent and is not cleared here.
        /// </summary>
        public ICommand MouseOsdConfirmCommand => new DelegateCommand(o => { OsdConfirmActivated = true; Send(PtzCommand.MenuConfirm); });
        public ICommand ShowPresetSettingsCommand => new DelegateCommand(o => IsNotShowingPresetSettings = !IsNotShowingPresetSettings);
        public ICommand SetLeftScanBorderCommand => new DelegateCommand(o => Send(PtzCommand.SetLeftBorder));
        public ICommand SetRightScanBorderCommand => new DelegateCommand(o => Send(PtzCommand.SetRightBorder));
        /// <summary>
        /// The flag flips first and picks the command: off becomes on and sends StartLineScan, and
        /// on becomes off and sends StopLineScan.
        /// </summary>
        public ICommand StartStopScanBorderCommand => new DelegateCommand(o => Send((IsScanning = !IsScanning) ? PtzCommand.StartLineScan : PtzCommand.StopLineScan));
        public ICommand StartStopPanoramicViewCommand => new DelegateCommand(o => Send((IsShowingPanoramicMode = !IsShowingPanoramicMode) ? PtzCommand.StartPanCruise : PtzCommand.StopPanCruise));
        public ICommand StartStopRecordCommand => new DelegateCommand(o =>
        {
            IsRecordingPattern = !IsRecordingPattern;
            PatternRecording = SelectedPattern;
            ChannelRecordingPattern = IsRecordingPattern ? SelectedChannel : null;
            Send(IsRecordingPattern ? PtzCommand.RecordPatrol : PtzCommand.StopRecordPatrol, pattern: SelectedPattern);
        });
        public ICommand StartStopRecordedPatternCommand => new DelegateCommand(o => Send((IsShowingRecordedPattern = !IsShowingRecordedPattern) ? PtzCommand.StartPatrol : PtzCommand.ExitPatrol, pattern: SelectedPattern));
        /// <summary>
        /// "Rondas...", enabled with AdvancedCommandsEnabled: a tour needs the selected cell's channel.
        /// </summary>
        public ICommand ShowPtzPlanListCommand => new DelegateCommand(o =>
        {
            // Nothing opens without a channel.
            if (AdvancedCommandsEnabled)
                _viewManager.ShowPtzPlanListModal(SelectedChannel, PtzTourList, SelectedPtzTour, PtzPresetList, (saved, tour) =>
                {
                    if (saved)
                        SelectedChannel = _deviceService.GetChannelById(SelectedChannel.Id) ?? SelectedChannel;
                });
        });
        public ICommand SavePtzPresetCommand => new DelegateCommand(o =>
        {
            if (SelectedChannel == null || string.IsNullOrWhiteSpace(PresetName))
                return;
            // The new number is one above the highest in the list, or 1 when the list is empty:
            // presets 1, 2 and 5 give 6.
            var preset = new PtzPreset { Number = PtzPresetList.Select(p => p.Number).DefaultIfEmpty(0).Max() + 1, PresetName = PresetName };
            // The device call is queued and not awaited, so the store and the list change at once.
            Send(PtzCommand.SetPreset, preset: preset.Number);
            // The preset goes to the channel as stored: the cell's copy may be older (renamed in the tree since).
            var stored = _deviceService.GetChannelById(SelectedChannel.Id) ?? SelectedChannel;
            stored.PtzPresets.Add(preset);
            _deviceService.CreateOrUpdate(stored);
            PtzPresetList.Add(preset);
            // The name box is emptied and its change raised, because PresetName has no
            // notification of its own.
            PresetName = null;
            OnPropertyChanged(nameof(PresetName));
        });
        /// <summary>
        /// The channel's presets and tours are read again once the device and the store dropped the preset
        /// (and its tour steps): until then its number stays taken, so a preset saved meanwhile is not dropped with it.
        /// </summary>
        public ICommand DeletePtzPresetCommand => new DelegateCommand(async o =>
        {
            // The preset passed wins over the selected one, and the channel is taken now, before
            // the wait.
            var preset = o as PtzPreset ?? SelectedPtzPreset;
            var channel = SelectedChannel;
            if (channel == null || preset == null)
                return;
            Send(PtzCommand.RemovePreset, preset: preset.Number);
            // Send has just put the remove at the tail of _sent, so this waits until it has run.
            await _sent;
            // Reloads only if another channel was not picked meanwhile, so that choice is not
            // overwritten.
            if (SelectedChannel == channel)
                SelectedChannel = _deviceService.GetChannelById(channel.Id) ?? channel;
        });
        /// <summary>
        /// The preset passed, else the selected one; with neither, nothing is sent.
        /// </summary>
        public ICommand MoveToPresetCommand => new DelegateCommand(o => { if ((o as PtzPreset ?? SelectedPtzPreset) is PtzPreset preset) Send(PtzCommand.MoveToPreset, preset: preset.Number); });
        public ICommand StartStopTourCommand => new DelegateCommand(o =>
        {
            // Without a selected tour nothing is sent and IsShowingTour stays as it was.
            if (SelectedPtzTour != null)
                Send((IsShowingTour = !IsShowingTour) ? PtzCommand.PlayPtzTour : PtzCommand.StopPlayPtzTour, tour: SelectedPtzTour.Number);
        });
        public ICommand MouseSimulatorCommand => new DelegateCommand(o =>
        {
            // The flag flips before Send, so the operation carries the new state.
            IsMouseSimulatorActivated = !IsMouseSimulatorActivated;
            Send(PtzCommand.SwitchMouseSimulator);
        });
        /// <summary>
        /// A click on the image with 3D positioning on: the camera centres and zooms on the point,
        /// given as a PtzOperation with its coordinates.
        /// </summary>
        public ICommand Mouse3dPositionCommand => new DelegateCommand(o =>
        {
            if (!Is3dPositionActivated || !(o is PtzOperation point))
                return;
            // The operation from the view is changed in place and executed without Send, so it
            // keeps its own speed and numbers.
            point.Command = PtzCommand.Switch3dPosition;
            point.Is3dPositionActivated = true;
            Execute(point);
        });
        /// <summary>
        /// A bool parameter sets the flag, and anything else toggles it.
        /// </summary>
        public ICommand MouseOver3dPositionCommand => new DelegateCommand(o => IsMouseOver3DPosition = o as bool? ?? !IsMouseOver3DPosition);
        #endregion

        public void Toggle3DPosition() => Is3dPositionActivated = !Is3dPositionActivated;

        private ICommand Move(PtzCommand command) => new DelegateCommand(o =>
        {
            IsArrowButtonPressed = true;
            // IsArrowButtonPressed is set first, so the release knows a move is running.
            Send(command, true);
        });

        private void Send(PtzCommand command, bool isStart = true, int preset = 0, int tour = 0, ushort pattern = 0)
        {
            // Preset and tour numbers are cast to ushort, and the defaults of 0 go when a command
            // has none.
            Execute(new PtzOperation(command)
            {
                Velocity = Velocity,
                IsStart = isStart,
                PtzPresetNumber = (ushort)preset,
                PtzTourNumber = (ushort)tour,
                Pattern = pattern,
                IsMouseSimulatorActivated = IsMouseSimulatorActivated
            });
        }

        /// <summary>
        /// The device is reached off the window thread, one operation after the other: one not
        /// logged in logs in first, and its news come back to the window thread.
        /// </summary>
        private async void Execute(PtzOperation operation)
        {
            // The channel is taken now, so the operation still goes to it if the selection changes
            // while it waits in the queue.
            var channel = SelectedChannel;
            if (channel == null)
                return;
            // Recorded before sending, so the arrow release can repeat its command; with no
            // channel nothing is recorded.
            PtzOperation = operation;
            // ContinueWith runs after the previous operation however that ended, so one failed
            // call does not block the next. The assignment happens before the await, so _sent
            // already holds this operation when Execute returns to its caller.
            await (_sent = _sent.ContinueWith(t => _deviceService.ExecutePtzOperation(channel, operation), TaskScheduler.Default));
        }
    }
}
