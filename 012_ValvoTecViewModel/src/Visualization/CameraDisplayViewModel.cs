/*
 * Sets up a camera display view model when it is created: it fills its fields, subscribes to
 * events from the device service, from the optional parent and from itself, and builds the
 * channel's context menu. Each menu entry is a MenuItemWrapper that pairs a command, and sometimes
 * a parameter, with the name of a property. Its alternate header or image and its visibility are
 * chosen by comparing that property with a stored value. The fixed entries come first. Then an
 * entry is added for each visualization the layout service returns, and a full-screen entry tied
 * to the parent's IsFullscreen comes last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;

namespace ValvoTec.ViewModel.Visualization
{
    using Core = global::ValvoTec.Core;
    
    public partial class CameraDisplayViewModel : CameraBaseViewModel, ICameraDisplayViewModel
    {
        /// <summary>
        /// The order of work matters. Fields are filled and ResetProperties runs before any event
        /// subscription. The device service and self subscriptions come before the menu is built.
        /// The handler that needs the parent goes in last. Parent may be null. The device service
        /// is handed to the base constructor and also kept in this class's own field.
        /// </summary>
        public CameraDisplayViewModel(IViewManager viewManager, Core.Service.IDeviceService deviceService,
            ICameraDisplayParent parent, Core.Service.ISystemSettingsService settingsService,
            Core.Service.IDeviceSettingsService deviceSettingsService, Core.Service.ILayoutService layoutService) : base(deviceService)
        {
            // No playback keyframe handle is held yet, so the pointer starts at zero.
            _lastPlaybackKeyframe = IntPtr.Zero;
            _panEnabled = true;
            _dewarpingEnabled = true;
            // There are three separate lock objects: a general one, one for instant playback, and
            // one for the instant playback pause queue. Code holding one of them does not block
            // code that holds another.
            _lockObject = new object();
            _lockInstantPlaybackObject = new object();
            // The instant playback speed starts at 4 until something else changes it.
            _speedInstantPlayback = 4;
            _pauseInstantPlaybackLockObject = new object();
            // The pause queue is a HashSet, so a PtzCommand added twice while instant playback is
            // paused is stored only once. No order of insertion is kept.
            _pauseInstantPlaybackQueue = new HashSet<PtzCommand>();
            _fisheyeParameters = new FisheyeParameters();
            _viewManager = viewManager;
            _deviceService = deviceService;
            _settingsService = settingsService;
            // The current settings are read once, here. This has to come after _settingsService is
            // assigned on the line above, or the call would be made on an unassigned field.
            _currentSettings = _settingsService.GetCurrentSettings();
            _deviceSettingsService = deviceSettingsService;
            _layoutService = layoutService;
            // The stream list starts empty rather than null, so code that walks it can run before
            // any stream is added.
            _streamsList = new List<ITimelineDataItem>();
            // ResetProperties runs after every field above is set and before any event is
            // subscribed. If it raises PropertyChanged, OnPropertyChanged is not attached yet and
            // does not react. No device or parent events can reach this object while it runs.
            ResetProperties();
            // The parent is optional. When it is null, Parent is not set here and the handler list
            // is not created. The later block that adds to that list is guarded by the same null
            // check, so the two stay consistent.
            if (parent != null)
            {
                Parent = parent;
                // ParentOnPropertyChanged is attached right after Parent is set. From then on the
                // parent's property changes reach this view model, even though the constructor has
                // not finished.
                Parent.PropertyChanged += ParentOnPropertyChanged;
                // This list records handlers, other than ParentOnPropertyChanged, that this
                // constructor attaches to the parent's PropertyChanged. The full-screen entry's
                // handler is the one added at the end.
                _parentPropertyChangedEventHandler = new List<PropertyChangedEventHandler>();
            }

            // These three subscriptions give the device service a reference to this view model
            // through its delegates. The object stays reachable from the service until the
            // handlers are removed with -=.
            _deviceService.DevicesChanged += DeviceManagerOnDevicesChanged;
            _deviceService.DeviceMessage += OnDeviceMessage;
            _deviceService.ChannelStreamChanged += OnChannelStreamChanged;

            // The view model listens to its own PropertyChanged. This comes after ResetProperties,
            // so only changes made from this point on reach OnPropertyChanged.
            PropertyChanged += OnPropertyChanged;

            // The null elements in this list sit between groups of entries: channel and
            // audio/record/screenshot actions, playback, fisheye and aspect ratio, stream type and
            // settings. One also sits at the very end, before the two entries appended further
            // down.
            var commands = new List<MenuItemWrapper>
            {
                new MenuItemWrapper()
                {
                    // Several alternating entries follow this simple first one. For those,
                    // IsAlternatePropertyName is written with nameof, so renaming IsAudioActive,
                    // IsAudioBidirectionalActive or IsRecording updates the binding and does not
                    // leave a stale string.
                    DefaultHeader = "CloseChannel",
                    DefaultImage = "CloseChannel.png",
                    Command = CloseChannelCommand
                },
                new MenuItemWrapper()
                {
                    DefaultHeader = "CloseAllChannels",
                    Command = CloseAllChannelsCommand
                },
                null,
                new MenuItemWrapper()
                {
                    DefaultHeader = "AudioChannelOn",
                    DefaultImage = "Active_Audio.png",
                    AlternateHeader = "AudioChannelOff",
                    AlternateImage = "Mute_Audio.png",
                    IsAlternatePropertyName = nameof(IsAudioActive),
                    IsAlternateValue = true,
                    Command = ToggleAudioCommand
                },
                new MenuItemWrapper()
                {
                    DefaultHeader = "AudioBidirectionalSwitchOn",
                    DefaultImage = "bidirectionalTwoWay.png",
                    AlternateHeader = "AudioBidirectionalSwitchOff",
                    AlternateImage = "bidirectionalOneWay.png",
                    IsAlternatePropertyName = nameof(IsAudioBidirectionalActive),
                    IsAlternateValue = true,
                    Command = ToggleAudioBidirectionalCommand
                },
                new MenuItemWrapper()
                {
                    DefaultHeader = "RecordStart",
                    DefaultImage = "Record.png",
                    AlternateHeader = "RecordStop",
                    AlternateImage = "StopRecord.png",
                    IsAlternatePropertyName = nameof(IsRecording),
                    IsAlternateValue = true,
                    Command = ToggleRecorderCommand
                },
                new MenuItemWrapper()
                {
                    DefaultHeader = "Screenshot",
                    DefaultImage = "Screenshot.png",
                    Command = ScreenshotCommand
                },
                new MenuItemWrapper
                {
                    DefaultHeader = "TripleScreenshot",
                    Command = TripleScreenshotCommand
                },
                null,
                // Timeline Instant Playback
                new MenuItemWrapper
                {
                    DefaultHeader = "TimelinePlaybackRoll",
                    DefaultImage = "timeLine.png",
                    Command = ChangeInstantPlaybackCommand,
                    IsVisiblePropertyName = nameof(IsVisibleTimelinePLayback),
                    IsVisibleValue = false,
                    SubItems = new List<MenuItemWrapper>
                    {
                        new MenuItemWrapper
                        {
                            // Each sub-entry sends a PlaybackInterval as its command parameter to
                            // the same ChangeInstantPlaybackCommand as its parent entry. The
                            // parent roll entry is bound to IsVisibleTimelinePLayback with
                            // IsVisibleValue false. The Play entry below is bound to the same
                            // property with true and also starts with IsVisible false, so the two
                            // entries sit on opposite values of one property.
                            DefaultHeader = "TimelinePlaybackRoll5Min",
                            Command = ChangeInstantPlaybackCommand,
                            CommandParameter = PlaybackInterval.Sec30
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "TimelinePlaybackRoll10Min",
                            Command = ChangeInstantPlaybackCommand,
                            CommandParameter = PlaybackInterval.Sec60
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "TimelinePlaybackRoll30Min",
                            Command = ChangeInstantPlaybackCommand,
                            CommandParameter = PlaybackInterval.Sec180
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "TimelinePlaybackRoll60Min",
                            Command = ChangeInstantPlaybackCommand,
                            CommandParameter = PlaybackInterval.FiveMinutes
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "TimelinePlaybackRoll120Min",
                            Command = ChangeInstantPlaybackCommand,
                            CommandParameter = PlaybackInterval.Sec600
                        }
                    }
                },
                // Timeline Instant Playback Play
                new MenuItemWrapper
                {
                    DefaultHeader = "TimelinePlaybackPlay",
                    DefaultImage = "timeLine.png",
                    Command = ToggleInstantPlaybackCommand,
                    IsVisiblePropertyName = nameof(IsVisibleTimelinePLayback),
                    IsVisibleValue = true,
                    IsVisible = false
                },
                // Timeline Playback
                new MenuItemWrapper
                {
                    DefaultHeader = "StartPlaybackOnThisChannel",
                    Command = StartPlaybackOnChannelCommand
                },
                null,
                new MenuItemWrapper()
                {
                    DefaultHeader = "Fisheye",
                    AlternateImage = "FisheyeCamera.png",
                    Command = ChangeFisheyeCommand,
                    SubItems = new List<MenuItemWrapper>()
                    {
                        new MenuItemWrapper()
                        {
                            // Each mount entry passes its FisheyeType as the parameter and also
                            // uses that value as IsAlternateValue against FisheyeMountType. The
                            // entry whose type equals the current mount is the one in its
                            // alternate state. For example, with FisheyeMountType at Wall, only
                            // the second entry matches. All three are image-only.
                            DefaultHeader = "FisheyeMountCeiling",
                            Command = ChangeFisheyeCommand,
                            CommandParameter = FisheyeType.Ceiling,
                            DefaultImage = "CeilingMount.png",
                            AlternateImage = "CeilingMount2.png",
                            IsAlternatePropertyName = nameof(FisheyeMountType),
                            IsAlternateValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeMountWall",
                            Command = ChangeFisheyeCommand,
                            CommandParameter = FisheyeType.Wall,
                            DefaultImage = "WallMount.png",
                            AlternateImage = "WallMount2.png",
                            IsAlternatePropertyName = nameof(FisheyeMountType),
                            IsAlternateValue = FisheyeType.Wall,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeMountNone",
                            Command = ChangeFisheyeCommand,
                            CommandParameter = FisheyeType.None,
                            DefaultImage = "CloseChannel.png",
                            AlternateImage = "CloseChannel.png",
                            IsAlternatePropertyName = nameof(FisheyeMountType),
                            IsAlternateValue = FisheyeType.None,
                            ImageOnly = true
                        }
                    }
                },

                new MenuItemWrapper()
                {
                    DefaultHeader = "FisheyeVisualizations",
                    Command = ChangeFisheyeVisualizationCommand,
                    SubItems = new List<MenuItemWrapper>()
                    {
                         new MenuItemWrapper()
                        {
                            // There are nineteen entries. The Circle entry has no visibility
                            // property. Seven are bound to the Ceiling mount. The same seven
                            // visualizations appear again, bound to None, because a wrapper holds
                            // only one IsVisibleValue. The last four are bound to Wall. Each
                            // entry's IsAlternateValue equals its parameter, so the current
                            // FisheyeVisualizationId is marked.
                            DefaultHeader = "FisheyeSingleRadial",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.Circle,
                            DefaultImage = "vis_wall_radial.png",
                            AlternateImage = "vis_wall_radial2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.Circle,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeSingleStretched",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeSingleView,
                            DefaultImage = "vis_wall_single.png",
                            AlternateImage = "vis_wall_single.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeSingleView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeDualRadial",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeDualView,
                            DefaultImage = "vis_wall_dual.png",
                            AlternateImage = "vis_wall_dual.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeDualView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeQuadRadial",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeQuadView,
                            DefaultImage = "vis_wall_quad.png",
                            AlternateImage = "vis_wall_quad2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeQuadView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeSingleStretchedCorridor",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeSingleViewCorridor,
                            DefaultImage = "vis_wall_single_corridor.png",
                            AlternateImage = "vis_wall_single_corridor.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeSingleViewCorridor,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyePanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyePanoramicWall,
                            DefaultImage = "vis_ceiling_panoramic.png",
                            AlternateImage = "vis_ceiling_panoramic2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyePanoramicWall,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeDualPanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.DoublePanoramic,
                            DefaultImage = "vis_ceiling_dual_panoramic.png",
                            AlternateImage = "vis_ceiling_dual_panoramic.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.DoublePanoramic,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FisheyeQuadPanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeQuadViewPanoramic,
                            DefaultImage = "vis_ceiling_quad.png",
                            AlternateImage = "vis_ceiling_quad2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeQuadViewPanoramic,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Ceiling,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeSingleStretched",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeSingleView,
                            DefaultImage = "vis_wall_single.png",
                            AlternateImage = "vis_wall_single.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeSingleView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeDualRadial",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeDualView,
                            DefaultImage = "vis_wall_dual.png",
                            AlternateImage = "vis_wall_dual.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeDualView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeQuadRadial",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeQuadView,
                            DefaultImage = "vis_wall_quad.png",
                            AlternateImage = "vis_wall_quad2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeQuadView,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeSingleStretchedCorridor",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeSingleViewCorridor,
                            DefaultImage = "vis_wall_single_corridor.png",
                            AlternateImage = "vis_wall_single_corridor.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeSingleViewCorridor,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyePanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyePanoramicWall,
                            DefaultImage = "vis_ceiling_panoramic.png",
                            AlternateImage = "vis_ceiling_panoramic2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyePanoramicWall,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeDualPanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.DoublePanoramic,
                            DefaultImage = "vis_ceiling_dual_panoramic.png",
                            AlternateImage = "vis_ceiling_dual_panoramic.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.DoublePanoramic,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeQuadPanoramic",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeQuadViewPanoramic,
                            DefaultImage = "vis_ceiling_quad.png",
                            AlternateImage = "vis_ceiling_quad2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeQuadViewPanoramic,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.None,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeMixed",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.MixedWall,
                            DefaultImage = "vis_ceiling_mixed.png",
                            AlternateImage = "vis_ceiling_mixed2.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.MixedWall,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Wall,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeDual180",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeDualView180,
                            DefaultImage = "vis_wall_dual180.png",
                            AlternateImage = "vis_wall_dual180.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeDualView180,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Wall,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeQuad180",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.FisheyeQuadView180,
                            DefaultImage = "vis_wall_quad180.png",
                            AlternateImage = "vis_wall_quad180.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.FisheyeQuadView180,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Wall,
                            ImageOnly = true
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "FisheyeSingle180",
                            Command = ChangeFisheyeVisualizationCommand,
                            CommandParameter = FisheyeVisualization.Panoramic,
                            DefaultImage = "vis_wall_single180.png",
                            AlternateImage = "vis_wall_single180.png",
                            IsAlternatePropertyName = nameof(FisheyeVisualizationId),
                            IsAlternateValue = FisheyeVisualization.Panoramic,
                            IsVisiblePropertyName = nameof(FisheyeMountType),
                            IsVisibleValue = FisheyeType.Wall,
                            ImageOnly = true
                        }
                    }
                },

                new MenuItemWrapper()
                {
                    DefaultHeader = "AspectRatio",
                    Command = ChangeAspectRatioCommand,
                    SubItems = new List<MenuItemWrapper>()
                    {
                        new MenuItemWrapper()
                        {
                            // There are eleven aspect ratio entries. Each has only an
                            // AlternateImage (check.png) and no DefaultImage. Each compares the
                            // AspectRatio property with the same value it sends as its parameter,
                            // so the entry matching the current ratio is the one in its alternate
                            // state.
                            DefaultHeader = "Default",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Default,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Default
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "16to9",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio16to9,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio16to9
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "4to3",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio4to3,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio4to3
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "3to2",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio3to2,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio3to2
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "5to4",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio5to4,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio5to4
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "16to10",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio16to10,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio16to10
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "1to1",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio1to1,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio1to1
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "Stretch",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Stretch,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Stretch
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "FullScreen",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.FullScreen,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.FullScreen
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "21to9",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio21to9,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio21to9
                        },
                        new MenuItemWrapper()
                        {
                            DefaultHeader = "5to3",
                            Command = ChangeAspectRatioCommand,
                            AlternateImage = "check.png",
                            CommandParameter = AspectRatio.Ratio5to3,
                            IsAlternatePropertyName = nameof(AspectRatio),
                            IsAlternateValue = AspectRatio.Ratio5to3
                        }
                    }
                },
                null,
                new MenuItemWrapper
                {
                    DefaultHeader = "ChangeStreamType",
                    Command = ChangeStreamTypeCommand,
                    CommandParameter = new object[]{null, "ChangeStreamTypeAuto"},
                    SubItems = new List<MenuItemWrapper>
                    {
                        new MenuItemWrapper
                        {
                            // The parameters here are two-element arrays holding a StreamType and
                            // a string. The parent entry sends null with "ChangeStreamTypeAuto".
                            // Main and Sub send their enum value with their own string. The Auto
                            // entry uses a different command, ResetStreamTypeCommand, with a null
                            // parameter. Its IsAlternateValue is null, so it is the one matched
                            // when StreamType has no value.
                            DefaultHeader = "ChangeStreamTypeMain",
                            Command = ChangeStreamTypeCommand,
                            CommandParameter = new object[]{StreamType.Main, "StreamTypeMain"},
                            AlternateImage = "check.png",
                            IsAlternatePropertyName = nameof(StreamType),
                            IsAlternateValue = StreamType.Main,
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "ChangeStreamTypeSub",
                            Command = ChangeStreamTypeCommand,
                            CommandParameter = new object[]{StreamType.Sub, "StreamTypeSub"},
                            AlternateImage = "check.png",
                            IsAlternatePropertyName = nameof(StreamType),
                            IsAlternateValue = StreamType.Sub,
                        },
                        new MenuItemWrapper
                        {
                            DefaultHeader = "ChangeStreamTypeAuto",
                            AlternateImage = "check.png",
                            Command = ResetStreamTypeCommand,
                            CommandParameter = null,
                            IsAlternatePropertyName = nameof(StreamType),
                            IsAlternateValue = null
                        }
                    }
                },
                new MenuItemWrapper() {DefaultHeader = "VisualizationSettings", Command = OpenVisualizationSettingsCommand},
                null,
                new MenuItemWrapper() {DefaultHeader = "MenuItemCommonSettingsName", Command = OpenDeviceSettingsCommand },
                null
            };

            
            // The fixed entries are assigned here. The SetupVisualization and full-screen entries
            // are added afterwards through ContextMenuCommands.Add, so they come after the
            // trailing null.
            ContextMenuCommands = commands;
            
            // This runs on the menu as assigned above, before the two entries below are added.
            // Those two entries are not part of what it sees.
            SetAspectRatioIsAlternate(ContextMenuCommands);
            
            // The visualizations are read once, here. One added to the layout service later does
            // not get a menu entry from this constructor.
            var visualizations = _layoutService.GetAllVisualizations();
            // MenuItemsList has to exist before the ForEach, because CreateMenuItems is called
            // once per visualization while the list is being filled. If the layout service returns
            // no visualizations, CreateMenuItems never runs.
            MenuItemsList = new List<MenuItemWrapper>();
            visualizations.ForEach(CreateMenuItems);
            // The same MenuItemsList instance becomes the SubItems of this entry. Whatever
            // CreateMenuItems put into it appears under SetupVisualization. This entry has no
            // command of its own.
            var action = new MenuItemWrapper
            {
                DefaultHeader = "SetupVisualization",
                SubItems = MenuItemsList
            };
            // The visualization submenu is appended after the fixed list, so it comes after the
            // trailing null.
            ContextMenuCommands.Add(action);
            // The name used for the alternating state is IsFullscreen from ICameraDisplayParent,
            // not a property of this view model. That is why its change handler is attached to the
            // parent below and not to this object.
            var fullscreen = new MenuItemWrapper
            {
                DefaultHeader = "FullScreenOn",
                AlternateHeader = "FullScreenOff",
                Command = FullscreenCommand,
                IsAlternatePropertyName = nameof(ICameraDisplayParent.IsFullscreen),
                IsAlternateValue = true
            };
            // The full-screen entry is the last one in the menu, after SetupVisualization.
            ContextMenuCommands.Add(fullscreen);
            
            // This check matches the one at the top of the constructor. The handler list exists
            // only when a parent was given, so Add is never reached on a list that was not
            // created.
            if (parent != null)
            {
                // Without this subscription, the full-screen entry would not see the parent's
                // IsFullscreen changes. It would only see the value it started with.
                parent.PropertyChanged += fullscreen.OnIsAlternatePropertyChanged;
                // A delegate made from the same method of the same wrapper compares equal to the
                // one just attached. The stored entry therefore matches that subscription if it is
                // later removed with -=.
                _parentPropertyChangedEventHandler.Add(fullscreen.OnIsAlternatePropertyChanged);
            }
        }
    }
}
