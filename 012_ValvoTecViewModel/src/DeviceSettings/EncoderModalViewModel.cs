/*
 * Edits one channel's encoder settings across three tabs. It reads and writes only the tab in
 * SelectedIndex, through the device settings service. LoadTab keeps the last valid read in
 * _settings. SaveTab builds new settings from that base overlaid with every field held here, so
 * fields of other tabs carry their last loaded values. It writes them to the channel and, except
 * on the overlay tab, to each checked channel of the same device. The overlay tab turns the
 * device's positions into time, name and four masking rectangles bounded by the channel's
 * main-stream size, and turns them back on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.ViewModel.Commands;
using TimeFormatOptions = ValvoTec.Model.Settings.TimeFormatOptions;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// A channel's encoder, one tab each: its streams (audio and video), its snapshots, and what
    /// it writes over the image (name, clock, masked areas, placed in the main stream's pixels).
    /// </summary>
    public class EncoderModalViewModel : BaseDeviceSettings, IEncoderModalViewModel
    {
        public const int AudioVideoTab = 0, PhotoTab = 1, OverlapTab = 2;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Starts empty so a save before any valid read still has a base object.
        /// </summary>
        private EncoderDeviceSettings _settings = new EncoderDeviceSettings();
        private EncoderStreamType _mainStreamType;
        private int _selectedIndex;
        private AudioVideoEncoderProperties _selectedMainStreamAvProperties;
        private PhotoEncoderProperties _selectedPhotoProperty;

        public EncoderModalViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService, IDeviceService deviceService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
            _deviceService = deviceService;
        }

        /// <summary>
        /// Must be set before Load, which reads the channels of its device.
        /// </summary>
        public Channel Channel { get; set; }

        /// <summary>
        /// Which of the main stream's property sets (normal, motion, alarm) is edited.
        /// </summary>
        public EncoderStreamType MainStreamType
        {
            get { return _mainStreamType; }
            set
            {
                _mainStreamType = value;
                // If the loaded list has no set of this type, the current selection stays.
                SelectedMainStreamAvProperties = MainStreamAvProperties?.FirstOrDefault(p => p.MainStreamType == value) ?? SelectedMainStreamAvProperties;
                OnPropertyChanged(string.Empty);
            }
        }

        public List<AudioVideoEncoderProperties> MainStreamAvProperties { get; set; }
        public AudioVideoEncoderProperties SelectedMainStreamAvProperties
        {
            get => _selectedMainStreamAvProperties;
            set { _selectedMainStreamAvProperties = value; OnPropertyChanged(string.Empty); }
        }
        public AudioVideoEncoderProperties ExtraStreamAvProperties { get; set; }
        public BitRateOptions MainBitRateOptions { get; set; }
        public BitRateOptions ExtraBitRateOptions { get; set; }
        public bool IsWatermarkEnabled { get; set; }
        public string WatermarkValue { get; set; }

        /// <summary>
        /// The snapshot interval in seconds, less one (the first choice is one second).
        /// </summary>
        public int PhotoIntervalIndex
        {
            // A stored interval below one reads as index 0; an interval of 5 reads as index 4.
            get { return SelectedPhotoProperty == null ? 0 : Math.Max(0, (int)SelectedPhotoProperty.PhotoInterval - 1); }
            set { if (SelectedPhotoProperty != null) SelectedPhotoProperty.PhotoInterval = value + 1; }
        }

        public List<PhotoEncoderProperties> PhotoProperties { get; set; }
        public PhotoEncoderProperties SelectedPhotoProperty
        {
            get => _selectedPhotoProperty;
            set { _selectedPhotoProperty = value; OnPropertyChanged(string.Empty); }
        }
        public string ChannelName { get; set; }
        public bool MaskingEnabled { get; set; }
        public int VisibleMaskings { get; set; }
        public bool IsLocalVisualizationEnabled { get; set; }
        public bool IsNetworkMonitorEnabled { get; set; }
        public bool IsChannelNameEnabled { get; set; }
        public bool IsClockEnabled { get; set; }
        public DateFormatOptions DateFormat { get; set; }
        public TimeFormatOptions TimeFormat { get; set; }
        public IntPtr Handle { get; set; }
        public TimeRectangle TimeRectangle { get; set; }
        public TextRectangle NameRectangle { get; set; }
        public MaskingRectangle MaskingRectangle0 { get; set; }
        public MaskingRectangle MaskingRectangle1 { get; set; }
        public MaskingRectangle MaskingRectangle2 { get; set; }
        public MaskingRectangle MaskingRectangle3 { get; set; }
        /// <summary>
        /// A new array on each read. Its entries are null until the overlay tab has loaded, so
        /// callers test for null.
        /// </summary>
        private MaskingRectangle[] Maskings => new[] { MaskingRectangle0, MaskingRectangle1, MaskingRectangle2, MaskingRectangle3 };

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged(string.Empty); }
        }

        public ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }
        /// <summary>
        /// The copy-to-channels choice shows only when the device has more than one channel; a null
        /// anywhere in the chain hides it.
        /// </summary>
        public bool IsCopyComboVisible => Channel?.Device?.Channels?.Count > 1;
        public bool IsAudioVideoEnabled { get; set; }
        public bool IsPhotoEnabled { get; set; }
        public bool IsOverlapEnabled { get; set; }
        public bool IsSelectedTabEnabled => !IsUnsupported;

        public ICommand SaveCommand => new DelegateCommand(o => ReportSave(SaveTab(), true));
        public ICommand ApplyCommand => new DelegateCommand(o => ReportSave(SaveTab(), false));
        public ICommand OnTabChanged => new DelegateCommand(o => LoadTab());

        /// <summary>
        /// The view hands the window handle of its preview, where the channel is shown, as in the image settings.
        /// </summary>
        public ICommand HandleReadyCommand => new DelegateCommand(o => { if (o is IntPtr handle) { Handle = handle; _deviceService.StartVisualization(Channel, Handle); } });

        /// <summary>
        /// Stops the preview with the handle it was started with before the base class closes.
        /// </summary>
        public override void OnClosed()
        {
            _deviceService.StopVisualization(Channel, Handle);
            base.OnClosed();
        }

        private static void Place(TextRectangle rectangle, object point)
        {
            if (rectangle != null && point is System.Windows.Point p)
            {
                // Clamps the rectangle inside the frame: with LimitX 1920 and Width 200, a point
                // at X 1800 gives 1720 and X −50 gives 0. A rectangle wider than the frame gets 0.
                rectangle.X = Math.Max(0, Math.Min(rectangle.LimitX - rectangle.Width, p.X));
                rectangle.Y = Math.Max(0, Math.Min(rectangle.LimitY - rectangle.Height, p.Y));
            }
        }

        public ICommand SetTimeRectanglePosition => new DelegateCommand(o => Place(TimeRectangle, o));
        public ICommand SetNameRectanglePosition => new DelegateCommand(o => Place(NameRectangle, o));
        /// <summary>
        /// Only the selected masking moves; with none selected, Place gets null and does nothing.
        /// </summary>
        public ICommand SetMaskingRectanglePosition => new DelegateCommand(o => Place(Maskings.FirstOrDefault(m => m?.IsSelected == true), o));
        public ICommand SelectMasking => new DelegateCommand(o =>
        {
            int index = Convert.ToInt32(o);
            // Only the masking whose Index equals the parameter ends up selected; all others are
            // cleared.
            foreach (var masking in Maskings.Where(m => m != null)) masking.IsSelected = masking.Index == index;
        });
        public ICommand AddVideoMasking => new DelegateCommand(o =>
        {
            // Reveals the lowest-indexed hidden masking; with all four visible, nothing changes.
            var hidden = Maskings.FirstOrDefault(m => m != null && !m.IsVisible);
            if (hidden == null) return;
            hidden.IsVisible = true;
            // The count is recomputed from the flags rather than incremented, so it matches the
            // visible rectangles.
            VisibleMaskings = Maskings.Count(m => m?.IsVisible == true);
            OnPropertyChanged(string.Empty);
        });
        public ICommand RemoveVideoMasking => new DelegateCommand(o =>
        {
            // Only a masking that is both selected and visible can be hidden.
            var selected = Maskings.FirstOrDefault(m => m?.IsSelected == true && m.IsVisible);
            if (selected == null) return;
            selected.IsVisible = false;
            VisibleMaskings = Maskings.Count(m => m?.IsVisible == true);
            OnPropertyChanged(string.Empty);
        });

        public override void Load()
        {
            base.Load();
            // Other channels are told apart by Number. They are the targets offered for copying.
            ChannelList = new ObservableCollection<CheckItem<Channel>>(Channel.Device.Channels.Where(c => c.Number != Channel.Number).Select(c => new CheckItem<Channel>(c)));
            LoadTab();
        }

        /// <summary>
        /// Null when the device lists no bit rates; otherwise the range spans the list, so 512,
        /// 2048 and 1024 give 512 to 2048.
        /// </summary>
        private static BitRateOptions Options(AudioVideoEncoderProperties properties) => properties?.SupportedBitRate == null || properties.SupportedBitRate.Count == 0 ? null
            : new BitRateOptions { Minimum = properties.SupportedBitRate.Min(), Maximum = properties.SupportedBitRate.Max(), Options = properties.SupportedBitRate };

        /// <summary>
        /// Reads the selected tab; a tab the channel does not support stays disabled.
        /// </summary>
        private void LoadTab()
        {
            EncoderDeviceSettings read;
            switch (SelectedIndex)
            {
                case AudioVideoTab:
                    read = _deviceSettingsService.GetAudioVideoSettings(Channel);
                    // The capability read receives the settings just read, and its answer replaces
                    // them unless it is null.
                    if (read != null && read.IsValid) read = _deviceSettingsService.GetAudioVideoCaps(Channel, read) ?? read;
                    break;
                case PhotoTab: read = _deviceSettingsService.GetPhotoSettings(Channel); break;
                default: read = _deviceSettingsService.GetOverlapSettings(Channel); break;
            }
            IsUnsupported = read == null || !read.IsValid;
            // All tabs are re-enabled first, so only the tab just read can end up disabled.
            IsAudioVideoEnabled = IsPhotoEnabled = IsOverlapEnabled = true;
            if (!IsUnsupported)
            {
                // Kept only from a valid read, so a failed read leaves the base for saving
                // unchanged.
                _settings = read;
                switch (SelectedIndex)
                {
                    case AudioVideoTab:
                        MainStreamAvProperties = read.MainStreamAVProperties;
                        // Prefers the set for the current MainStreamType, else the first set.
                        SelectedMainStreamAvProperties = MainStreamAvProperties?.FirstOrDefault(p => p.MainStreamType == MainStreamType) ?? MainStreamAvProperties?.FirstOrDefault();
                        ExtraStreamAvProperties = read.ExtraStreamAVProperties;
                        // The main limits are taken from the set selected here.
                        MainBitRateOptions = Options(SelectedMainStreamAvProperties);
                        ExtraBitRateOptions = Options(ExtraStreamAvProperties);
                        IsWatermarkEnabled = read.IsWatermarkEnabled;
                        WatermarkValue = read.WatermarkValue;
                        break;
                    case PhotoTab:
                        PhotoProperties = read.PhotoProperties;
                        SelectedPhotoProperty = PhotoProperties?.FirstOrDefault();
                        break;
                    default:
                        // Masking counts as enabled when the device reports at least one visible
                        // masking.
                        ChannelName = read.ChannelName; VisibleMaskings = read.VisibleMaskings; MaskingEnabled = read.VisibleMaskings > 0;
                        IsLocalVisualizationEnabled = read.IsLocalVisualizationEnabled; IsNetworkMonitorEnabled = read.IsNetworkMonitorEnabled;
                        IsChannelNameEnabled = read.IsChannelNameEnabled; IsClockEnabled = read.IsClockEnabled;
                        DateFormat = read.DateFormat; TimeFormat = read.TimeFormat;
                        // Overlay positions come from the overlap read when present, otherwise
                        // from a separate request.
                        LoadRectangles(read.OverlaySettings ?? _deviceSettingsService.GetOverlaySettings(Channel));
                        break;
                }
            }
            else if (SelectedIndex == AudioVideoTab) IsAudioVideoEnabled = false;
            else if (SelectedIndex == PhotoTab) IsPhotoEnabled = false;
            else IsOverlapEnabled = false;
            OnPropertyChanged(string.Empty);
        }

        private void LoadRectangles(OverlaySettings overlay)
        {
            // The frame limits are the main stream's size, at least 1 each, so the clamp in Place
            // has a positive bound even when the channel reports 0.
            int width = Math.Max(1, Channel.MainWidth), height = Math.Max(1, Channel.MainHeight);
            overlay = overlay ?? new OverlaySettings();
            TimeRectangle = new TimeRectangle((int)overlay.TimePositionX, (int)overlay.TimePositionY, (int)overlay.TimeWidth, (int)overlay.TimeHeight, width, height);
            NameRectangle = new TextRectangle(ChannelName, (int)overlay.NamePositionX, (int)overlay.NamePositionY, (int)overlay.NameWidth, (int)overlay.NameHeight, width, height);
            // Missing entries default to a 25 by 25 area at the origin. The first VisibleMaskings
            // rectangles are visible, so a count of 2 shows indices 0 and 1.
            var maskings = Enumerable.Range(0, 4).Select(i => new MaskingRectangle(
                (int)(overlay.MaskingPositionX?.ElementAtOrDefault(i) ?? 0), (int)(overlay.MaskingPositionY?.ElementAtOrDefault(i) ?? 0),
                (int)(overlay.MaskingWidth?.ElementAtOrDefault(i) ?? 25), (int)(overlay.MaskingHeight?.ElementAtOrDefault(i) ?? 25), width, height)
            { Index = i, IsVisible = i < VisibleMaskings }).ToArray();
            MaskingRectangle0 = maskings[0]; MaskingRectangle1 = maskings[1]; MaskingRectangle2 = maskings[2]; MaskingRectangle3 = maskings[3];
        }

        private bool Write(Channel channel, EncoderDeviceSettings settings)
        {
            switch (SelectedIndex)
            {
                case AudioVideoTab: return _deviceSettingsService.SetAudioVideoSettings(channel, settings);
                case PhotoTab: return _deviceSettingsService.SetPhotoSettings(channel, settings);
                // The overlay write returns a result code; only Success counts as saved.
                default: return _deviceSettingsService.SetOverlapSettings(channel, settings) == DeviceSettingsResult.Success;
            }
        }

        private bool SaveTab()
        {
            // Every field is copied whatever the tab, but Write sends the settings with the tab's
            // own service call.
            var settings = new EncoderDeviceSettings(_settings)
            {
                MainStreamAVProperties = MainStreamAvProperties, ExtraStreamAVProperties = ExtraStreamAvProperties,
                IsWatermarkEnabled = IsWatermarkEnabled, WatermarkValue = WatermarkValue, PhotoProperties = PhotoProperties,
                ChannelName = ChannelName, VisibleMaskings = MaskingEnabled ? VisibleMaskings : 0,
                IsLocalVisualizationEnabled = IsLocalVisualizationEnabled, IsNetworkMonitorEnabled = IsNetworkMonitorEnabled,
                IsChannelNameEnabled = IsChannelNameEnabled, IsClockEnabled = IsClockEnabled, DateFormat = DateFormat, TimeFormat = TimeFormat,
            };
            // Positions are sent only from the overlay tab, and only once its rectangles exist.
            if (SelectedIndex == OverlapTab && TimeRectangle != null)
            {
                // Only visible maskings are sent, packed in order. With maskings 0 and 2 visible,
                // the lists hold two entries, which the next load shows as maskings 0 and 1.
                var visible = Maskings.Where(m => m.IsVisible).ToList();
                settings.OverlaySettings = new OverlaySettings
                {
                    TimePositionX = TimeRectangle.X, TimePositionY = TimeRectangle.Y, TimeWidth = TimeRectangle.Width, TimeHeight = TimeRectangle.Height,
                    NamePositionX = NameRectangle.X, NamePositionY = NameRectangle.Y, NameWidth = NameRectangle.Width, NameHeight = NameRectangle.Height,
                    MaskingPositionX = visible.Select(m => m.X).ToList(), MaskingPositionY = visible.Select(m => m.Y).ToList(),
                    MaskingWidth = visible.Select(m => m.Width).ToList(), MaskingHeight = visible.Select(m => m.Height).ToList(),
                };
            }
            // Every checked channel is written even after a failure, because &= does not
            // short-circuit. The result is true only if all writes succeeded.
            bool saved = Write(Channel, settings);
            // The channel's own name and overlay positions are not copied to the other channels.
            if (SelectedIndex != OverlapTab)
                foreach (var copy in ChannelList?.Where(c => c.IsChecked).Select(c => c.Content) ?? Enumerable.Empty<Channel>())
                    saved &= Write(copy, settings);
            return saved;
        }
    }
}
