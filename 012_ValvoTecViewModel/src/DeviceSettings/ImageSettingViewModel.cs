/*
 * Lets the user view and change the brightness, contrast, hue and saturation of one device
 * channel, and copy those values to the device's other channels. FirstLoad reads the channel's
 * current values through the settings service, loads them into the four fields, enables the window
 * and lists the device's other channels as copy targets. Preset commands overwrite the four
 * fields, and the Is*Setting flags compare the fields against each preset. Apply and Save write
 * the values to the channel and to every checked channel, then read the channel back.
 * Visualization starts once both Channel and a host handle are known and stops in OnClosed.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MoreLinq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;
using System.Windows.Threading;

namespace ValvoTec.ViewModel.DeviceSettings
{
    public class ImageSettingViewModel : BaseDeviceSettings, IImageSettingViewModel
    {
        /// <summary>
        /// Last VisualEffect assigned through Setting: either the values just sent to the device or
        /// the values read back from it afterwards.
        /// </summary>
        private VisualEffect _setting;

        private Channel _displayChannel;
        /// <summary>
        /// Setting Channel also sets Device: a null channel clears Device, otherwise Device becomes
        /// the channel's own device. Channel must be set before FirstLoad, because FirstLoad reads
        /// settings for it.
        /// </summary>
        public Channel Channel
        {
            get
            {
                return _displayChannel;
            }
            set
            {
                _displayChannel = value;

                if (_displayChannel == null)
                {
                    Device = null;
                }
                else
                {
                    Device = _displayChannel.Device;
                }
                OnPropertyChanged(nameof(Channel));
            }
        }

        private int _brightness;
        /// <summary>
        /// Each of the four value setters raises its own change and all three preset flags, because
        /// every flag depends on all four fields. For example, moving Brightness off the default
        /// preset's value makes IsDefaultSetting read false.
        /// </summary>
        public int Brightness
        {
            get
            {
                return _brightness;
            }

            set
            {
                _brightness = value;
                OnPropertyChanged(nameof(Brightness));

                // IsChecked Changed
                OnPropertyChanged(nameof(IsDefaultSetting));
                OnPropertyChanged(nameof(IsSmoothSetting));
                OnPropertyChanged(nameof(IsBrightSetting));
            }
        }

        private int _contrast;
        public int Contrast
        {
            get
            {
                return _contrast;
            }

            set
            {
                _contrast = value;
                OnPropertyChanged(nameof(Contrast));

                // IsChecked Changed
                OnPropertyChanged(nameof(IsDefaultSetting));
                OnPropertyChanged(nameof(IsSmoothSetting));
                OnPropertyChanged(nameof(IsBrightSetting));
            }
        }

        private int _hue;
        public int Hue
        {
            get
            {
                return _hue;
            }

            set
            {
                _hue = value;
                OnPropertyChanged(nameof(Hue));

                // IsChecked Changed
                OnPropertyChanged(nameof(IsDefaultSetting));
                OnPropertyChanged(nameof(IsSmoothSetting));
                OnPropertyChanged(nameof(IsBrightSetting));
            }
        }

        private int _saturation;
        public int Saturation
        {
            get
            {
                return _saturation;
            }

            set
            {
                _saturation = value;
                OnPropertyChanged(nameof(Saturation));

                // IsChecked Changed
                OnPropertyChanged(nameof(IsDefaultSetting));
                OnPropertyChanged(nameof(IsSmoothSetting));
                OnPropertyChanged(nameof(IsBrightSetting));
            }
        }


        /// <summary>
        /// True only when all four fields equal the values from GetDefaultMode. The preset is
        /// fetched again on every read. IsSmoothSetting and IsBrightSetting work the same way
        /// against their own presets.
        /// </summary>
        public bool IsDefaultSetting
        {
            get
            {
                VisualEffect defaultSetting = VisualEffect.GetDefaultMode();
                return ((_brightness == defaultSetting.Brightness) &&
                    (_contrast == defaultSetting.Contrast) &&
                    (_hue == defaultSetting.Hue) &&
                    (_saturation == defaultSetting.Saturation));
            }
        }

        public bool IsSmoothSetting
        {
            get
            {
                VisualEffect smoothSetting = VisualEffect.GetSmoothMode();
                return ((_brightness == smoothSetting.Brightness) &&
                    (_contrast == smoothSetting.Contrast) &&
                    (_hue == smoothSetting.Hue) &&
                    (_saturation == smoothSetting.Saturation));
            }
        }

        public bool IsBrightSetting
        {
            get
            {
                VisualEffect brightSetting = VisualEffect.GetBrightMode();
                return ((_brightness == brightSetting.Brightness) &&
                    (_contrast == brightSetting.Contrast) &&
                    (_hue == brightSetting.Hue) &&
                    (_saturation == brightSetting.Saturation));
            }
        }

        /// <summary>
        /// The value must not be null, since its four members are read at once. They are copied
        /// through the property setters, so each one raises its own change and the preset flags
        /// before Setting itself is raised.
        /// </summary>
        public VisualEffect Setting
        {
            get
            {
                return _setting;
            }
            set
            {
                _setting = value;

                // Property Changed
                Brightness = _setting.Brightness;
                Contrast = _setting.Contrast;
                Hue = _setting.Hue;
                Saturation = _setting.Saturation;

                // Property Changed
                OnPropertyChanged(nameof(Setting));
            }
        }

        /// <summary>
        /// Holds the device's other channels, each wrapped in a CheckItem; checked entries get the
        /// same values on Apply or Save. FirstLoad builds this list only when the loaded settings
        /// are valid and Channel is not null.
        /// </summary>
        private ObservableCollection<CheckItem<Channel>> _channelList;
        public ObservableCollection<CheckItem<Channel>> ChannelList
        {
            get
            {
                return _channelList;
            }
            set
            {
                _channelList = value;
                OnPropertyChanged(nameof(ChannelList));
            }
        }

        /// <summary>
        /// True when the device has more than one channel, that is, at least one other channel to
        /// copy to. It reads Channel.Device, so Channel has to be set first.
        /// </summary>
        public bool IsCopyComboVisible
        {
            get
            {
                return Channel.Device.Channels.Count > 1;
            }
        }

        private bool _isEnabled;
        /// <summary>
        /// FirstLoad sets this false and sets it true only after valid settings have been loaded,
        /// so the window stays disabled after a failed or unsupported read.
        /// </summary>
        public bool IsImageSettingWindowEnabled
        {
            get
            {
                return _isEnabled;
            }

            set
            {
                _isEnabled = value;
                OnPropertyChanged();
            }
        }

        // Command
        public ICommand DefaultSettingCommand
        {
            get
            {
                // Each read of this property returns a new command. The fields are written
                // directly, so the property setters don't raise the three preset flags four times
                // over (twelve notifications); each change is raised once at the end instead.
                // Nothing is sent to the device until Apply or Save runs.
                return new DelegateCommand((o) =>
                {
                    VisualEffect defaultSetting = VisualEffect.GetDefaultMode();

                    _brightness = defaultSetting.Brightness;
                    _contrast = defaultSetting.Contrast;
                    _hue = defaultSetting.Hue;
                    _saturation = defaultSetting.Saturation;

                    // Property Changed
                    OnPropertyChanged(nameof(Brightness));
                    OnPropertyChanged(nameof(Contrast));
                    OnPropertyChanged(nameof(Hue));
                    OnPropertyChanged(nameof(Saturation));

                    OnPropertyChanged(nameof(IsDefaultSetting));
                    OnPropertyChanged(nameof(IsSmoothSetting));
                    OnPropertyChanged(nameof(IsBrightSetting));
                });
            }
        }

        public ICommand SmoothSettingCommand
        {
            get
            {
                return new DelegateCommand((o) =>
                {
                    VisualEffect smoothSetting = VisualEffect.GetSmoothMode();

                    _brightness = smoothSetting.Brightness;
                    _contrast = smoothSetting.Contrast;
                    _hue = smoothSetting.Hue;
                    _saturation = smoothSetting.Saturation;

                    // Property Changed
                    OnPropertyChanged(nameof(Brightness));
                    OnPropertyChanged(nameof(Contrast));
                    OnPropertyChanged(nameof(Hue));
                    OnPropertyChanged(nameof(Saturation));

                    OnPropertyChanged(nameof(IsDefaultSetting));
                    OnPropertyChanged(nameof(IsSmoothSetting));
                    OnPropertyChanged(nameof(IsBrightSetting));
                });
            }
        }

        public ICommand BrightSettingCommand
        {
            get
            {
                return new DelegateCommand((o) =>
                {
                    VisualEffect brightSetting = VisualEffect.GetBrightMode();

                    _brightness = brightSetting.Brightness;
                    _contrast = brightSetting.Contrast;
                    _hue = brightSetting.Hue;
                    _saturation = brightSetting.Saturation;

                    // Property Changed
                    OnPropertyChanged(nameof(Brightness));
                    OnPropertyChanged(nameof(Contrast));
                    OnPropertyChanged(nameof(Hue));
                    OnPropertyChanged(nameof(Saturation));

                    OnPropertyChanged(nameof(IsDefaultSetting));
                    OnPropertyChanged(nameof(IsSmoothSetting));
                    OnPropertyChanged(nameof(IsBrightSetting));
                });
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                // Reports success or failure in a modal and leaves the window open.
                return new DelegateCommand((o) =>
                {
                    if (UpdatedImageSetting())
                    {
                        _viewManager.ShowMessageModal("Apply", "Updated!");
                    }
                    else
                    {
                        _viewManager.ShowWarningMessageModal("Updated Failed!", "Updated");
                    }
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                // Unlike Apply, this closes the modal with true once the message is acknowledged,
                // after a failure as well as after a success.
                return new DelegateCommand(o =>
                {
                    if (UpdatedImageSetting())
                    {
                        _viewManager.ShowMessageModal("Save", "Save Complete.", null, delegate (bool a)
                        {
                            _viewManager.CloseModal(this, true);
                        });
                    }
                    else
                    {
                        _viewManager.ShowWarningMessageModal("Save Failed!", "Save", delegate (bool a)
                        {
                            _viewManager.CloseModal(this, true);
                        });
                    }
                }
                );
            }
        }

        public ICommand HandleReadyCommand
        {
            get
            {
                return new DelegateCommand(a =>
                {
                    // The parameter is unboxed to nint, so the view must pass a boxed native
                    // handle; any other type makes the cast throw InvalidCastException.
                    _hostHandle = (nint)a;

                    HandleReady();
                });
            }
        }

        #region Interface
        private readonly IDeviceSettingsService _deviceSettingsService;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// Stays zero until HandleReadyCommand runs. The same handle is passed when visualization
        /// starts and when it stops.
        /// </summary>
        private nint _hostHandle;

        public ImageSettingViewModel(IViewManager viewManager, IDeviceService deviceService, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _viewManager.SetBusy();

            _deviceSettingsService = deviceSettingsService;
            _deviceService = deviceService;
        }

        public override void FirstLoad()
        {
            // Base loading runs first, then the window is disabled. There are three outcomes: a
            // null read shows an error, an invalid read sets IsUnsupported and loads nothing, and
            // a valid read loads the values.
            base.FirstLoad();

            IsImageSettingWindowEnabled = false;

            // Device Check
            VisualEffect setting = _deviceSettingsService.GetImageSettings(Channel);

            if (setting != null)
            {
                IsUnsupported = !setting.IsValid;

                if (setting.IsValid)
                {
                    // The fields are set directly and only the four value notifications are raised
                    // here.
                    _brightness = setting.Brightness;
                    _contrast = setting.Contrast;
                    _hue = setting.Hue;
                    _saturation = setting.Saturation;

                    OnPropertyChanged(nameof(Brightness));
                    OnPropertyChanged(nameof(Contrast));
                    OnPropertyChanged(nameof(Hue));
                    OnPropertyChanged(nameof(Saturation));

                    IsImageSettingWindowEnabled = true;


                    if (Channel != null)
                    {
                        ChannelList = new ObservableCollection<CheckItem<Channel>>();

                        // Every channel of the same device except the current one, matched by Id,
                        // is added unchecked. For example, with channels 1, 2 and 3 and the
                        // current channel 2, the list holds 1 and 3.
                        Channel.Device.Channels.Where(a => a.Id != Channel.Id).ForEach(a => ChannelList.Add(new CheckItem<Channel>(a, false, true)));

                        OnPropertyChanged(nameof(IsCopyComboVisible));
                    }
                }
            }
            else
            {
                _viewManager.ShowErrorModal("Get Failed", " Get Ups information Error!");
            }
        }

        public override void OnClosed()
        {
            // Visualization is stopped with the current Channel and handle before base cleanup.
            // The handle is still zero if HandleReadyCommand never ran.
            _deviceService.StopVisualization(Channel, _hostHandle);
            base.OnClosed();
        }

        private void HandleReady()
        {
            // Visualization starts only when both a channel and a nonzero handle are present.
            // HandleReady runs only from the command, so Channel must already be set when the view
            // supplies its handle.
            if (Channel != null && _hostHandle != IntPtr.Zero)
            {
                _deviceService.StartVisualization(Channel, _hostHandle);
            }
        }

        private bool UpdatedImageSetting()
        {
            // Builds a VisualEffect from the current four values. Assigning it through Setting
            // pushes the same values back through the setters.
            _viewManager.SetBusy();

            Setting = new VisualEffect(Brightness, Contrast, Hue, Saturation);

            // The main channel is written first, then each checked channel. Any failed write makes
            // the result false, but the loop keeps going. For example, if the main write succeeds
            // and one of two checked channels fails, the result is false even though the other two
            // channels were updated.
            bool ret = _deviceSettingsService.SetImageSettings(Channel, Setting);

            foreach (CheckItem<Channel> item in ChannelList)
            {
                if (item.IsChecked == true)
                {
                    if (!_deviceSettingsService.SetImageSettings(item.Content, Setting))
                    {
                        ret = false;
                    }
                }
            }

            // The main channel is read back so the fields show the values the device actually
            // holds. A failed read shows an error but does not change the returned result.
            VisualEffect setting = _deviceSettingsService.GetImageSettings(Channel);
            if (setting == null)
            {
                _viewManager.ShowErrorModal("Get Failed", " Get Image information Error!");
            }
            else
            {
                Setting = setting;
            }

            return ret;
        }
        #endregion
    }
}
