/*
 * Turns PtzOperation commands into native PTZ control calls, plays preset tours on adapter-side
 * timers, maps fisheye warp outlines into view coordinates for region hit tests, and drives local
 * sound, volume, display zoom, colour and two-way talk. Device calls resolve a login handle from
 * deviceSDKIdMap by device id, and the PTZ and talk entry points connect and block when none
 * exists. Playback calls instead resolve a play port from windowHandlePlayPortMap by window
 * handle. Tour playback shares ptzPlayingTour and ptzPlayingTourTimer per channel id: PlayPtzTour
 * stores the tour and starts RunPtzTour, which re-arms a one-shot timer per preset until
 * StopPlayPtzTour removes both entries. _currentTalkHandle holds the single talk session;
 * StartBidirectionalAudio sets it, StopBidirectionalAudio clears it, and StartAudio checks it.
 */
using Newtonsoft.Json;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Helpers;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

namespace ValvoTec.MelnevelSDK
{
    public partial class MelnevelAdapter : ICameraSDK
    {
        #region 云台控制

        /// <summary>
        /// 执行ptz操作
        /// </summary>
        /// <param name="device"></param>
        /// <param name="channel"></param>
        /// <param name="ptzOperation"></param>
        public void ExecutePtzOperation(Device device, Channel channel, PtzOperation ptzOperation)
        {
            // A null channel makes the call a no-op; the camera to drive is then taken from
            // channel.Device.
            if (channel == null)
            {
                return;
            }

            // When the device has no login handle yet, the call blocks on ConnectDevice until the
            // login task ends, so the first PTZ command to an unconnected camera carries the whole
            // login delay.
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                Task.WaitAll(ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password));
            }
            // The map is read again because the login may have failed; without an entry the
            // command is dropped with no error.
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out long loginHandle))
            {
                return;
            }

            // A zero handle is treated as not logged in, so nothing is sent to the device.
            if (loginHandle != 0)
            {
                bool hasOperateSucceed = false;

                // Each case maps one PtzCommand onto a native control type. For continuous moves
                // the fourth argument of H264_DVR_PTZControl is false to start motion and true to
                // stop it, so a caller must follow a start (IsStart true) with a matching IsStart
                // false operation to halt the camera.
                switch (ptzOperation.Command)
                {
                    #region 视角移动

                    case PtzCommand.Left:
                        // Input from the mouse simulator is swallowed and reported as success
                        // while the simulator is switched off (see SwitchMouseSimulator). The same
                        // gate guards the other three straight directions and both zoom commands,
                        // but not diagonals, focus or iris.
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_LEFT, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.PAN_LEFT, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.Right:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_RIGHT, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.PAN_RIGHT, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.Up:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.TILT_UP, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.TILT_UP, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.Down:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.TILT_DOWN, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.TILT_DOWN, true, ptzOperation.Velocity);
                        }
                        break;
                    // Diagonal moves skip the mouse-simulator gate and pass -1 as the speed on the
                    // stop call instead of the operation's velocity.
                    case PtzCommand.LeftDown:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                            NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                            PTZ_ControlType.PAN_LEFTDOWN, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_LEFTDOWN, true, -1);
                        }
                        break;
                    case PtzCommand.LeftUp:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                            NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                            PTZ_ControlType.PAN_LEFTTOP, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_LEFTTOP, true, -1);
                        }
                        break;
                    case PtzCommand.RightDown:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                            NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                            PTZ_ControlType.PAN_RIGTHDOWN, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_RIGTHDOWN, true, -1);
                        }
                        break;
                    case PtzCommand.RightUp:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                            NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                            PTZ_ControlType.PAN_RIGTHTOP, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.PAN_RIGTHTOP, true, -1);
                        }
                        break;

                    #endregion 视角移动

                    #region 镜头变倍

                    // Zoom uses the same start/stop pairing and mouse-simulator gate as the
                    // straight pans.
                    case PtzCommand.ZoomIn:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.ZOOM_IN_1, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.ZOOM_IN_1, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.ZoomOut:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            hasOperateSucceed = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.ZOOM_OUT_1, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.ZOOM_OUT_1, true, ptzOperation.Velocity);
                        }
                        break;

                    #endregion 镜头变倍

                    #region 聚焦

                    // Focus does not consult the simulator flag, so it acts whatever the source of
                    // the operation; the fourth argument again separates start from stop.
                    case PtzCommand.FocusNear:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.FOCUS_NEAR, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.FOCUS_NEAR, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.FocusFar:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.FOCUS_FAR, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.FOCUS_FAR, true, ptzOperation.Velocity);
                        }
                        break;

                    #endregion 聚焦

                    #region 光圈

                    // Iris open and close follow the focus pattern: one call with IsStart true to
                    // begin, a second with IsStart false to end.
                    case PtzCommand.IrisOpen:

                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.IRIS_OPEN, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.IRIS_OPEN, true, ptzOperation.Velocity);
                        }
                        break;
                    case PtzCommand.IrisClose:

                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle, channel.Number,
                                PTZ_ControlType.IRIS_CLOSE, false, ptzOperation.Velocity);
                        }
                        else
                        {
                            hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControl(loginHandle,channel.Number,
                                PTZ_ControlType.IRIS_CLOSE, true, ptzOperation.Velocity);
                        }
                        break;

                    #endregion 光圈

                    #region 预置点

                    // Preset commands are one-shot extended calls: the preset number travels in
                    // the first parameter and the remaining two are zero, so IsStart and Velocity
                    // are not read here.
                    case PtzCommand.MoveToPreset:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_POINT_MOVE_CONTROL, ptzOperation.PtzPresetNumber, 0, 0, false);

                        break;

                    case PtzCommand.SetPreset:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_POINT_SET_CONTROL, ptzOperation.PtzPresetNumber, 0, 0, false);
                        break;

                    case PtzCommand.RemovePreset:

                        hasOperateSucceed =
                            NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                            PTZ_ControlType.EXTPTZ_POINT_DEL_CONTROL, ptzOperation.PtzPresetNumber, 0, 0, false);
                        break;

                    #endregion 预置点

                    #region 巡航线

                    // Cruise, line-scan and border commands carry no operation data; only the
                    // control type differs between them.
                    case PtzCommand.StartPanCruise:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_STARTPANCRUISE, 0, 0, 0, false);

                        break;

                    case PtzCommand.StopPanCruise:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_STOPPANCRUISE, 0, 0, 0, false);
                        break;

                    case PtzCommand.StartLineScan:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_STARTLINESCAN, 0, 0, 0, false);

                        break;

                    case PtzCommand.StopLineScan:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_CLOSELINESCAN, 0, 0, 0, false);
                        break;

                    case PtzCommand.SetLeftBorder:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_SETLEFTBORDER, 0, 0, 0, false);
                        break;

                    case PtzCommand.SetRightBorder:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_SETRIGHTBORDER, 0, 0, 0, false);
                        break;

                    #endregion 巡航线

                    #region 模式

                    // Pattern commands pass the PtzOperation.Pattern enum cast to long as the
                    // first parameter, so the enum's numeric value is what reaches the device.
                    case PtzCommand.StartPatrol:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_POINT_LOOP_CONTROL, (long)ptzOperation.Pattern, 0, 0, false);

                        break;

                    case PtzCommand.ExitPatrol:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_POINT_STOP_LOOP_CONTROL, (long)ptzOperation.Pattern, 0, 0, false);
                        break;

                    case PtzCommand.DeletePatrol:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_CLOSELOOP, (long)ptzOperation.Pattern, 0, 0, false);
                        break;

                    #endregion 模式

                    #region 预置点巡航

                    // Tour editing passes the tour number and the preset number as the first two
                    // parameters, with a fixed 1000 as the third for both add and remove.
                    case PtzCommand.AddPresetToTour:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_ADDTOLOOP, (long)ptzOperation.PtzTourNumber, (long)ptzOperation.PtzPresetNumber, 1000, false);
                        break;

                    case PtzCommand.RemovePresetFromTour:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_DELFROMLOOP, (long)ptzOperation.PtzTourNumber, (long)ptzOperation.PtzPresetNumber, 1000, false);
                        break;

                    // Tours are stepped by this adapter rather than by a device command. Any timer
                    // already running for the channel is disposed so two chains cannot step the
                    // same channel, the tour is stored per channel id, and RunPtzTour sends its
                    // first preset at once. An unknown tour number leaves any running tour
                    // untouched.
                    case PtzCommand.PlayPtzTour:
                        {
                            // FirstOrDefault picks the first tour with the requested number, so a
                            // later tour sharing that number is never played.
                            PtzTour ptzTour = channel.PtzTours.FirstOrDefault(t => t.Number == ptzOperation.PtzTourNumber);
                            if (ptzTour != null)
                            {
                                if (ptzPlayingTourTimer.TryGetValue(channel.Id, out Timer previousTimer))
                                {
                                    previousTimer.Dispose();
                                }

                                ptzPlayingTour[channel.Id] = ptzTour;
                                // RunPtzTour is called directly, not through a timer, so the first
                                // preset move happens on the caller's thread before this method
                                // returns.
                                RunPtzTour(channel);
                            }
                            break;
                        }

                    // Stopping disposes the pending timer and drops both dictionary entries; a
                    // callback that runs afterwards finds no tour in ptzPlayingTour and ends
                    // without rescheduling.
                    case PtzCommand.StopPlayPtzTour:
                        {
                            if (ptzPlayingTourTimer.TryGetValue(channel.Id, out var timer))
                            {
                                timer.Dispose();
                            }
                            DictionaryUtils.Remove(ptzPlayingTour, channel.Id);
                            DictionaryUtils.Remove(ptzPlayingTourTimer, channel.Id);
                            break;
                        }

                    #endregion 预置点巡航

                    #region 菜单操作

                    case PtzCommand.MenuUp:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.MenuDown:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.MenuLeft:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.MenuRight:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.MenuConfirm:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.MenuCancel:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.OpenMenu:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    case PtzCommand.CloseMenu:

                        hasOperateSucceed =
                                NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_OPERATION_MENU, 1, 0, 0, false);
                        break;

                    #endregion 菜单操作

                    #region 虚拟键盘控制鼠标点击物体的活动状态

                    // Switch commands only change adapter state and report success, with no device
                    // call. The mouse-simulator flag set here is the one read by the directional
                    // and zoom cases above.
                    case PtzCommand.SwitchMouseSimulator:
                        _isMouseSimulatorActivated = ptzOperation.IsMouseSimulatorActivated;
                        hasOperateSucceed = true;
                        break;

                    #endregion 虚拟键盘控制鼠标点击物体的活动状态

                    #region 获取3d定位的活动状态

                    // Stores the 3D positioning flag on the adapter; no device call is made.
                    case PtzCommand.Switch3dPosition:
                        _is3DPositionActivated = ptzOperation.Is3dPositionActivated;
                        hasOperateSucceed = true;
                        break;

                    #endregion 获取3d定位的活动状态

                    #region 鱼眼

                    // Fisheye and EPTZ moves both jump to XCoordinate and YCoordinate through the
                    // same fast-goto control. An operation with IsStart false sends nothing, so
                    // these moves have no stop call.
                    case PtzCommand.StartFishEyeMove:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed = NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                                PTZ_ControlType.EXTPTZ_FASTGOTO, ptzOperation.XCoordinate, ptzOperation.YCoordinate, 0, false);
                        }
                        break;

                    #endregion 鱼眼

                    #region eptz

                    case PtzCommand.StartEptzMove:
                        if (ptzOperation.IsStart)
                        {
                            hasOperateSucceed = NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                                PTZ_ControlType.EXTPTZ_FASTGOTO, ptzOperation.XCoordinate, ptzOperation.YCoordinate, 0, false);
                        }
                        break;

                        #endregion eptz
                }
            }
        }

        /// <summary>
        /// Timer callback that advances a channel's tour by one preset. The state is the Channel
        /// given when the timer was created; any other object is ignored.
        /// </summary>
        private void RunPtzTour(object state)
        {
            if (state is Channel channel)
            {
                // The login handle is read without reconnecting, so a tour on a device that has
                // left deviceSDKIdMap simply ends.
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out long loginHandle))
                {
                    return;
                }
                // An empty preset list, or a tour removed by StopPlayPtzTour, ends the chain here
                // because no new timer is created.
                if (loginHandle != 0 && ptzPlayingTour.TryGetValue(channel.Id, out var tour) && tour.PresetList.Count > 0)
                {
                    // The index is wrapped before use so the tour loops and survives a preset list
                    // that shrank while playing. Example with three presets: index 3 resets to 0,
                    // preset 0 is sent, and the index becomes 1.
                    if (tour.CurrentTourIndex >= tour.PresetList.Count || tour.CurrentTourIndex < 0)
                    {
                        tour.CurrentTourIndex = 0;
                    }
                    PtzTourItem currentTourItem = tour.PresetList[tour.CurrentTourIndex];
                    tour.CurrentTourIndex++;

                    // The native result is not checked, so a failed move still schedules the next
                    // step.
                    NetSDKClass.H264_DVR_PTZControlEx(loginHandle, channel.Number,
                                PTZ_ControlType.EXTPTZ_POINT_MOVE_CONTROL, (long)currentTourItem.Preset.Number, 0, 0, false);

                    // Each step is a one-shot timer (period Infinite) due after the item's Time in
                    // seconds, e.g. Time 5 gives 5000 ms. The callback re-arms itself, and storing
                    // the timer per channel id lets Play and Stop dispose the pending one.
                    ptzPlayingTourTimer[channel.Id] = new Timer(RunPtzTour, channel, currentTourItem.Time * 1000, Timeout.Infinite);
                }
            }
        }

        public void StartFishEye(Channel channel, IntPtr handle, FisheyeParameters parameters)
        {
        }

        public void StopFisheye(Channel channel, IntPtr handle)
        {
        }

        private void StopPortFisheye( Channel channel, int portHandle)
        {
        }

        private bool IsFisheye(Channel channel)
        {
            return  false;
        }

        private void ChangeFisheyeParameters(Channel channel, int portHandle, FisheyeParameters parameters)
        {
        }


        public void SetFisheyeZoom(IntPtr handle, double x, double y, bool zoomIn)
        {
        }

        #endregion

        #region 鱼眼/全景/eptz

        private int GetFisheyeRotation(EptzCommandParameter eptzData, FisheyeDrawingProperties fisheyeProperties)
        {
            return 0;
        }

        private bool IsPointInMainRegion(EptzCommandParameter eptzData, FisheyeDrawingProperties fisheyeProperties)
        {
            return false;
        }
        private void UpdateWarpPoints(FisheyeDrawingData fisheyeData)
        {
        }
        /// <summary>
        /// Maps the stored warp outline of one region into pixel coordinates of the current view.
        /// An empty list comes back unless WarpIsDrawn is set and the region has points.
        /// </summary>
        private List<PointF> AdjustWarpPoints(FisheyeDrawingData fisheyeData, int regionNumber, double currentWidth, double currentHeigth)
        {
            List<PointF> adjustedPoints = new List<PointF>();
            var properties = fisheyeData.DrawingProperties;
            if (properties.WarpIsDrawn &&
               fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.TryGetValue(regionNumber, out var points))
            {
                // The main region's size is the view size times its column and row shares, and the
                // ratio from GetRegionOffsetRatio shifts that region to its place inside the view.
                double mainWidth = currentWidth * properties.MainColumnShare;
                double mainHeigth = currentHeigth * properties.MainRowShare;
                Tuple<double, double> mainRegionMovement = properties.GetRegionOffsetRatio(properties.MainRegion);
                double mainRegionXMovement = currentWidth * mainRegionMovement.Item1;
                double mainRegionYMovement = currentHeigth * mainRegionMovement.Item2;
                foreach (var warpPoint in points)
                {
                    // Points at (0,0) or (-1,-1) are skipped, so they never become polygon
                    // vertices.
                    bool isOrigin = warpPoint.x == 0 && warpPoint.y == 0;
                    bool isUnset = warpPoint.x == -1 && warpPoint.y == -1;
                    if (isOrigin || isUnset)
                    {
                        continue;
                    }
                    // Raw coordinates are scaled by mainWidth / 8191.0 and shifted by the region
                    // offset. Example: currentWidth 1000, MainColumnShare 0.5 and offset ratio 0.5
                    // give mainWidth 500 and a shift of 500, so x 4096 becomes 4096 * 500 / 8191 +
                    // 500, about 750.0.
                    float adjustedX = (float)(warpPoint.x * mainWidth / 8191.0 + mainRegionXMovement);
                    float adjustedY = (float)(warpPoint.y * mainHeigth / 8191.0 + mainRegionYMovement);
                    adjustedPoints.Add(new PointF(adjustedX, adjustedY));
                }
            }
            return adjustedPoints;
        }
     

        /// <summary>
        /// Finds the warp region that contains the press point by testing each region's adjusted
        /// outline in dictionary order and returning the first hit.
        /// </summary>
        private int GetRegionByWarp(FisheyeDrawingData drawingData, EptzCommandParameter eptzData)
        {
            if (drawingData.WarpPoints != null && drawingData.WarpPoints.Count > 0)
            {
                foreach (var kvp in drawingData.WarpPoints)
                {
                    int regionNumber = kvp.Key;
                    var adjustedPoints = AdjustWarpPoints(drawingData, regionNumber, eptzData.CurrentWidth, eptzData.CurrentHeight);
                    // InitialX and InitialY are multiplied by the current size, so they are read
                    // as fractions of the view: InitialX 0.25 with CurrentWidth 1000 gives x 250.
                    PointF point = new PointF((float)(eptzData.InitialX * eptzData.CurrentWidth), (float)(eptzData.InitialY * eptzData.CurrentHeight));
                    if (IsInPolygon(adjustedPoints.ToArray(), point))
                    {
                        return regionNumber;
                    }
                }
            }

            // With no warp points, or when no outline contains the point, the main region is
            // returned.
            return drawingData.DrawingProperties.MainRegion;
        }

        private void MoveWarpRegionInMain(EptzCommandParameter eptzData, FisheyeDrawingData drawingData, long portHandle)
        {
        }


        #endregion

        /// <summary>
        /// 移动FISHEYE
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="eptzData"></param>
        public void MoveFisheye(IntPtr handle, EptzCommandParameter eptzData)
        {
        }

        public void StopFisheyeMovement(IntPtr handle, EptzCommandParameter eptzData)
        {
        }

        /// <summary>
        /// 开启音频
        /// </summary>
        /// <param name="handle"></param>
        /// <exception cref="DeviceException"></exception>
        public void StartAudio(IntPtr handle)
        {
            // 1. 检查是否已有音频会话
            if (_currentTalkHandle != 0)
            {
                // Local sound is refused while a two-way talk session holds _currentTalkHandle;
                // StopBidirectionalAudio clears that slot.
                throw new DeviceException("AudioActivated");
            }
            // The window handle finds its playback port through windowHandlePlayPortMap. A handle
            // without a port is only logged, and the call returns normally.
            if (windowHandlePlayPortMap.TryGetValue(handle, out var playHandle))
            {
                // A false return from the play SDK becomes the exception built by
                // HandleDeviceError.
                if (!PlaySDKClass.H264_PLAY_PlaySound(playHandle))
                {
                    throw HandleDeviceError();
                }
            }
            else
            {
                logger.Error("No play handle registered for thios handle.");
            }
        }

        public void StopAudio()
        {
            // StopSound takes no port, so sound is stopped whichever window started it.
            if (!PlaySDKClass.H264_PLAY_StopSound())
            {
                throw HandleDeviceError();
            }
        }

        /// <summary>
        /// 设置音量
        /// </summary>
        /// <param name="volume"></param>
        /// <exception cref="DeviceException"></exception>
        public void SetVolume(IntPtr handle, int volume)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var playHandle))
            {
                // 将0-100转换为DVR音量范围0-65535
                uint dvrVolume = (uint)((65535 * volume) / 100);
                // Integer math truncates the scaled value: volume 50 gives 65535 * 50 / 100 =
                // 32767, which is then passed to the play SDK as a short.
                if (!PlaySDKClass.H264_PLAY_SetVolume(playHandle, (short)dvrVolume))
                {
                    throw HandleDeviceError();
                }
            }
            else
            {
                logger.Error("No play handle registered for thios handle.");
            }
        }

        public int GetVolume(IntPtr handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var playHandle))
            {
                // The reverse scaling also truncates: a device value of 32767 gives 3276700 /
                // 65535, which reads back as 49, not 50, so a set-then-get round trip can come
                // back one lower.
                int currentVolume = PlaySDKClass.H264_PLAY_GetVolume(playHandle);
                // 将DVR音量范围0-65535转换为0-100
                return (int)((currentVolume * 100) / 65535);
            }
            // An unmapped handle is logged and reports 0, the same value a silent stream would
            // give.
            logger.Error("No play handle registered for thios handle.");
            return 0;
        }

        public bool StartBidirectionalAudio(Channel channel, bool isByChannel = true)
        {
            // Only one talk session per adapter is allowed, and _currentTalkHandle is its single
            // slot, shared with the check in StartAudio.
            if (_currentTalkHandle != 0)
            {
                throw new DeviceException("AudioActivated");
            }
            // Same lazy login as ExecutePtzOperation: the call blocks until ConnectDevice
            // completes.
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                Task.WaitAll(ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password));
            }
            if (deviceSDKIdMap.TryGetValue(channel.Device.Id, out var loginHandle))
            {
                // The talk ability goes into a boxed struct because GetDevConfig fills an object
                // by ref; the result is unboxed just below.
                object talkAbilityBuffer = new SDK_AudioInFormatConfigAll();
                if (!NetSDKClass.GetDevConfig(loginHandle, SDK_CONFIG_TYPE.E_SDK_CONFIG_ABILITY_TALK, -1, ref talkAbilityBuffer))
                {
                    throw HandleDeviceError(channel.Device);
                }

                SDK_AudioInFormatConfigAll talkAbility = (SDK_AudioInFormatConfigAll)talkAbilityBuffer;
                // Only the first advertised format is used to set the talk mode. When the device
                // lists none, the method returns false instead of throwing.
                if (talkAbility.vAudioInFormatConfig != null && talkAbility.vAudioInFormatConfig.Length > 0)
                {
                    SDK_AudioInFormatConfig talkFormat = talkAbility.vAudioInFormatConfig[0];
                    if (!NetSDKClass.H264_DVR_SetTalkMode(loginHandle, ref talkFormat))
                    {
                        throw HandleDeviceError(channel.Device);
                    }
                    // The delegate is kept in a field so the garbage collector cannot reclaim it
                    // while native code may still call AudioDataCallback.
                    _audioCallback = new NetSDKClass.pfAudioDataCallBack(AudioDataCallback);
                    long res = NetSDKClass.H264_DVR_StartVoiceCom_MR(loginHandle, _audioCallback, 0);
                    // A zero handle from StartVoiceCom_MR means the session did not open.
                    if (res == 0)
                    {
                        throw HandleDeviceError(channel.Device);
                    }
                    _currentTalkHandle = res;
                    // 启动本地音频录制
                    if (NetSDKClass.H264_DVR_StartLocalVoiceCom(loginHandle) == 0)
                    {
                        // If local capture fails, the session just opened is closed and the slot
                        // reset before throwing, so a later start is not blocked by
                        // AudioActivated.
                        NetSDKClass.H264_DVR_StopVoiceCom(_currentTalkHandle);
                        _currentTalkHandle = 0;
                        logger.Error("AudioRecordFailed: " + channel.Device.AddressPortOrSerialNumber);

                        throw HandleDeviceError(channel.Device);
                    }

                    return true;
                }
                else
                {
                    logger.Warn("No supported audio formats available for device.");
                    return false;
                }
            }
            else
            {
                // A login still missing after the connect attempt is logged and reported as false.
                logger.Warn("Device login ID not found for starting audio.");
                return false;
            }
        }

        public void StopBidirectionalAudio(Device device)
        {
            // Does nothing when no session is open. The device only decides whether StopVoiceCom
            // runs; StopDevTalk runs on the talk handle either way.
            if (_currentTalkHandle != 0)
            {
                if (deviceSDKIdMap.TryGetValue(device.Id, out var loginHandle))
                {
                    if (!NetSDKClass.H264_DVR_StopVoiceCom(_currentTalkHandle))
                    {
                        throw HandleDeviceError();
                    }
                }
                if (!NetSDKClass.H264_DVR_StopDevTalk(_currentTalkHandle, 0, 2000))
                {
                    throw HandleDeviceError();
                }
                // The slot is cleared only after both stop calls succeed. A failure throws first
                // and leaves _currentTalkHandle set, so further starts keep throwing
                // AudioActivated until a stop succeeds.
                _currentTalkHandle = 0;
            }
        }

        public void SetZoom(IntPtr handle, double x, double y, double width, double height)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var playHandle))
            {
                // Coordinates are truncated to int, and width and height become the right and
                // bottom edges. Example: x 10.7, y 20, width 100, height 50 give left 10, top 20,
                // right 110, bottom 70.
                RECT displayRegion = new RECT
                {
                    left = (int)x,
                    top = (int)y,
                    right = (int)(x + width),
                    bottom = (int)(y + height)
                };
                // The SDK result is ignored. An unmapped handle returns silently, without the log
                // the other handle-based methods write.
                PlaySDKClass.H264_PLAY_SetDisplayRegion(playHandle, 0, ref displayRegion, handle, true);
            }
            else
            {
                return;
            }

        }

        public void SetVideoEffect(IntPtr handle, VisualEffect visualEffect)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var playHandle))
            {
                // Brightness, contrast, saturation and hue are passed to region 0 unchanged, with
                // no range check at this level.
                if (!PlaySDKClass.H264_PLAY_SetColor(playHandle, 0,
                 visualEffect.Brightness, visualEffect.Contrast,
                 visualEffect.Saturation, visualEffect.Hue))
                {
                    throw HandleDeviceError();
                }
            }
            else
            {
                logger.Error("No play handle registered for handle {0}.", handle);
            }
        }
    }
}
