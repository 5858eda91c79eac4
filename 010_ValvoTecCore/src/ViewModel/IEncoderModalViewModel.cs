/*
 * Declares the encoder settings modal for one channel, with audio/video, photo and overlay state.
 * Main stream properties are picked from a list, and there are extra stream properties and bit
 * rate options for both streams. Photo properties are chosen with an interval index. The overlay
 * state holds channel name, clock, date and time formats, masking rectangles, an IntPtr Handle and
 * position commands. ChannelList wraps channels in CheckItem so several can be checked. The
 * aliases pin which namespace supplies AudioVideoEncoderProperties, BitRateOptions and
 * TimeFormatOptions, because an alias outranks same-named types from imported namespaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using AudioVideoEncoderProperties = ValvoTec.Model.DeviceSettings.AudioVideoEncoderProperties;
using BitRateOptions = ValvoTec.Model.DeviceSettings.BitRateOptions;
using TimeFormatOptions = ValvoTec.Model.Settings.TimeFormatOptions;

namespace ValvoTec.Core.ViewModel
{
    public interface IEncoderModalViewModel : IModalViewModel
    {
        Channel Channel { get; set; }

        EncoderStreamType MainStreamType { get; set; }

        List<AudioVideoEncoderProperties> MainStreamAvProperties { get; set; }
        
        AudioVideoEncoderProperties SelectedMainStreamAvProperties { get; set; }

        AudioVideoEncoderProperties ExtraStreamAvProperties { get; set; }

        BitRateOptions MainBitRateOptions { get; set; }

        BitRateOptions ExtraBitRateOptions { get; set; }

        bool IsWatermarkEnabled { get; set; }

        string WatermarkValue { get; set; }

        #region Photo

        int PhotoIntervalIndex { get; set; }

        List<PhotoEncoderProperties> PhotoProperties { get; set; }

        PhotoEncoderProperties SelectedPhotoProperty { get; set; }
        
        #endregion

        string ChannelName { get; set; }

        bool MaskingEnabled { get; set; }
            
        /// <summary>
        /// An int count kept separately from the four rectangle properties below.
        /// </summary>
        int VisibleMaskings { get; set; }

        bool IsLocalVisualizationEnabled { get; set; }

        bool IsNetworkMonitorEnabled { get; set; }

        bool IsChannelNameEnabled { get; set; }

        bool IsClockEnabled { get; set; }

        DateFormatOptions DateFormat { get; set; }

        TimeFormatOptions TimeFormat { get; set; }

        /// <summary>
        /// A native handle value passed in as an IntPtr. HandleReadyCommand below is the matching
        /// command.
        /// </summary>
        IntPtr Handle { get; set; }

        TimeRectangle TimeRectangle { get; set; }

        TextRectangle NameRectangle { get; set; }

        /// <summary>
        /// There are exactly four masking properties, numbered 0 to 3, not a list, so this
        /// interface fixes the number of masks at four.
        /// </summary>
        MaskingRectangle MaskingRectangle0 { get; set; }

        MaskingRectangle MaskingRectangle1 { get; set; }

        MaskingRectangle MaskingRectangle2 { get; set; }

        MaskingRectangle MaskingRectangle3 { get; set; }

        int SelectedIndex { get; set; }

        ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }

        /// <summary>
        /// Returns if the 'Copy' combo box should be visible or not
        /// </summary>
        bool IsCopyComboVisible { get; }

        bool IsAudioVideoEnabled { get; set; }

        bool IsPhotoEnabled { get; set; }

        bool IsOverlapEnabled { get; set; }

        /// <summary>
        /// Get-only, so the implementation computes it from the current state.
        /// </summary>
        bool IsSelectedTabEnabled { get; }

        ICommand SaveCommand { get; }

        ICommand ApplyCommand { get; }

        ICommand OnTabChanged { get; }

        #region Overlap

        ICommand HandleReadyCommand { get; }

        ICommand SetTimeRectanglePosition { get; }

        ICommand SetNameRectanglePosition { get; }

        ICommand SelectMasking { get; }

        ICommand SetMaskingRectanglePosition { get; }

        ICommand AddVideoMasking { get; }

        ICommand RemoveVideoMasking { get; }

        #endregion
    }
}
