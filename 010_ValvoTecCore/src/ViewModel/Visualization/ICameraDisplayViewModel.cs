using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel.Visualization
{
    /// <summary>
    /// CameraDisplay main viewmodel
    /// </summary>
    public interface ICameraDisplayViewModel : ICameraBaseViewModel,
        IViewModelBase
    {
        #region Properties
        /// <summary>
        /// Parent camera manager
        /// </summary>
        ICameraDisplayParent Parent { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Seeks on the instant playback timeline.
        /// </summary>
        ICommand SeekBarCommand { get; }
        /// <summary>
        /// Pauses or resumes instant playback.
        /// </summary>
        ICommand ToggleInstantPlaybackPauseCommand { get; }
        /// <summary>
        /// Switches two-way audio; AudioBidirectionalType gives the mode.
        /// </summary>
        ICommand ToggleAudioBidirectionalCommand { get; }
        /// <summary>
        /// Starts or stops local recording.
        /// </summary>
        ICommand ToggleRecorderCommand { get; }
        /// <summary>
        /// Takes a triple screenshot.
        /// </summary>
        ICommand TripleScreenshotCommand { get; }
        /// <summary>
        /// Switches instant playback; ChangeInstantPlaybackCommand changes its interval.
        /// </summary>
        ICommand ToggleInstantPlaybackCommand { get; }
        ICommand ChangeInstantPlaybackCommand { get; }
        /// <summary>
        /// Opens playback for this channel.
        /// </summary>
        ICommand StartPlaybackOnChannelCommand { get; }
        /// <summary>
        /// Changes the stream type; ResetStreamTypeCommand reverts it, and DisplayedStreamType is
        /// null when there is none.
        /// </summary>
        ICommand ChangeStreamTypeCommand { get; }
        ICommand ResetStreamTypeCommand { get; }
        /// <summary>
        /// Opens visualization settings; OpenDeviceSettingsCommand opens device settings.
        /// </summary>
        ICommand OpenVisualizationSettingsCommand { get; }
        ICommand OpenDeviceSettingsCommand { get; }
        /// <summary>
        /// Updates the favorites list.
        /// </summary>
        ICommand FavoritesListUpdateCommand { get; }
        ICommand ExitFullscreenCommand { get; }
        /// <summary>
        /// Mouse simulator command.
        /// </summary>
        ICommand MouseSimulatorCommand { get; }
        /// <summary>
        /// Fast go-to command.
        /// </summary>
        ICommand FastGoToCommand { get; }
        /// <summary>
        /// Starts drawing a line on the video; StopDrawLineCommand ends it.
        /// </summary>
        ICommand StartDrawLineCommand { get; }
        ICommand StopDrawLineCommand { get; }
        #endregion

        #region Properties
        /// <summary>
        /// Timeline data 
        /// </summary>
        ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; set; }
        /// <summary>
        /// Current displayed stream
        /// </summary>
        System.Nullable<StreamType> DisplayedStreamType { get; }
        /// <summary>
        /// Audio Bidirectional mode
        /// </summary>
        AudioBidirectionalAction AudioBidirectionalType { get; set; }
        /// <summary>
        /// Is currently playing
        /// </summary>
        bool IsPlaybackPlaying { get; set; }
        /// <summary>
        /// Is in instant playback
        /// </summary>
        bool IsInstantPlaybackOn { get; set; }
        /// <summary>
        /// Instant playback interval
        /// </summary>
        PlaybackInterval InstantPlaybackInterval { get; }
        /// <summary>
        /// Timeline start date
        /// </summary>
        DateTime TimelineStartDate { get; }
        /// <summary>
        /// Timeline end date
        /// </summary>
        DateTime TimelineEndDate { get; }
        /// <summary>
        /// Current date time
        /// </summary>
        DateTime CurrentTime { get; set; }
        /// <summary>
        /// Is PTZ supported
        /// </summary>
        bool IsPtzSupported { get; set; }
        /// <summary>
        /// Is audio bidirectional activated
        /// </summary>
        bool IsAudioBidirectionalOn { get; set; }
        /// <summary>
        /// Is alarm output activated
        /// </summary>
        bool IsAlarmDisplay { get; set; }
        /// <summary>
        /// Acessa propriedade dos itens da grid
        /// </summary>
        int GridPosition { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Inicia uma instantPlayback e seleciona a posição de partida uitlizando a timeline
        /// </summary>
        /// <param name="triggerDate">data do trigger</param>
        void StartLiveEventsInstantPlayback(DateTime triggerDate);
        /// <summary>
        /// Stops audio bidirectional
        /// </summary>
        void StopAudioBidirectional();
        #endregion
    }
}
