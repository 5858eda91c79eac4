/*
 * Contract for the PTZ control panel view model. It holds the selected device and channel, a
 * ushort velocity, and state flags for the OSD menu, presets, scanning, panoramic mode, pattern
 * recording, tours, mouse simulation and 3D positioning. Views bind to the flags and invoke the
 * commands. The interface also declares a PropertyChanged event directly, and Toggle3DPosition is
 * its only plain method.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Core.ViewModel
{
    public interface IPtzControlViewModel : IViewModelBase
    {
        Device SelectedDevice { get; set; }
        Channel SelectedChannel { get; set; }
        PtzOperation PtzOperation { get; set; }
        PtzAdvancedOperationTypes SelectedPtzAdvancedOperation { get; set; }
        bool IsNotShowingOsdMenu { get; set; }
        /// <summary>
        /// Unsigned 16-bit, so the type allows 0 to 65535; any tighter range would have to come
        /// from an implementation.
        /// </summary>
        ushort Velocity { get; set; }
        List<PtzAdvancedOperationTypes> PtzAdvancedOperations { get; set; }
        bool IsNotShowingPresetSettings { get; set; }
        bool IsScanning { get; set; }
        bool IsShowingPanoramicMode { get; set; }
        bool IsRecordingPattern { get; set; }
        bool IsShowingRecordedPattern { get; set; }
        /// <summary>
        /// Patterns are plain ushort values, matching the type of SelectedPattern and
        /// PatternRecording.
        /// </summary>
        List<ushort> PatternsList { get; set; }
        /// <summary>
        /// Presets and tours use ObservableCollection, which raises change notifications on add and
        /// remove, while PatternsList is a plain List.
        /// </summary>
        ObservableCollection<PtzPreset> PtzPresetList { get; set; }
        string PresetNameWaterMark { get; set; }
        string PresetName { get; set; }
        ObservableCollection<PtzTour> PtzTourList { get; set; }
        PtzPreset SelectedPtzPreset { get; set; }
        PtzTour SelectedPtzTour { get; set; }
        ushort SelectedPattern { get; set; }
        bool IsShowingTour { get; set; }
        bool IsMouseSimulatorActivated { get; set; }
        bool IsArrowButtonPressed { get; set; }
        bool Is3dPositionActivated { get; set; }
        bool OsdConfirmActivated { get; set; }
        bool IsMouseOver3DPosition { get; set; }

        /// <summary>
        /// Get-only, so views can read these four values but cannot assign them.
        /// </summary>
        bool AdvancedCommandsEnabled { get; }
        bool AdvancedCommandsDisabled { get; }
        ushort PatternRecording { get; }
        Channel ChannelRecordingPattern { get; }

        /// <summary>
        /// Eight direction commands, one per compass move, including the four diagonals.
        /// </summary>
        ICommand LeftCommand { get; }
        ICommand RightCommand { get; }
        ICommand UpCommand { get; }
        ICommand DownCommand { get; }
        ICommand LeftUpCommand { get; }
        ICommand LeftDownCommand { get; }
        ICommand RightUpCommand { get; }
        ICommand RightDownCommand { get; }
        ICommand ShowOsdMenuCommand { get; }
        ICommand ShowPresetSettingsCommand { get; }
        ICommand SetLeftScanBorderCommand { get; }
        ICommand SetRightScanBorderCommand { get; }
        ICommand StartStopScanBorderCommand { get; }
        ICommand StartStopPanoramicViewCommand { get; }
        ICommand StartStopRecordCommand { get; }
        ICommand ShowPtzPlanListCommand { get; }
        ICommand StartStopRecordedPatternCommand { get; }
        ICommand SavePtzPresetCommand { get; }
        ICommand DeletePtzPresetCommand { get; }
        ICommand MoveToPresetCommand { get; }
        ICommand StartStopTourCommand { get; }
        ICommand MouseSimulatorCommand { get; }
        ICommand IsNotArrowButtonPressedCommand { get; }
        ICommand Mouse3dPositionCommand { get; }
        ICommand MouseOver3dPositionCommand { get; }
        ICommand MouseOsdConfirmCommand { get; }
        ICommand OpenMenuCommand { get; }
        ICommand CloseMenuCommand { get; }

        /// <summary>
        /// Declared on this interface with the standard PropertyChangedEventHandler delegate, so
        /// callers holding only this interface type can subscribe to it.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A third entry point for 3D positioning, beside the Is3dPositionActivated setter and
        /// Mouse3dPositionCommand.
        /// </summary>
        void Toggle3DPosition();
    }
}
