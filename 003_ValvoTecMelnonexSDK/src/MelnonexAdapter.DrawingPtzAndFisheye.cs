/*
 * Keeps per-play-port overlay state, sends PTZ commands to a connected device, and manages fisheye
 * dewarping on a video port. Window handles are turned into play ports through
 * windowHandlePlayPortMap, and the line, rectangle, fisheye-region and text maps are all keyed by
 * that port. ExecutePtzOperation turns each PtzCommand into a NETClient.PTZControl call. PTZ tours
 * are played by a chain of one-shot timers that RunPtzTour keeps re-creating. StartFishEye,
 * ProbeFishEye and StopPortFisheye register and remove native callbacks and parameter structures
 * in per-port dictionaries, and StartFishEye undoes its partial setup when an SDK call fails.
 */
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Threading.Timer;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Melnonex SDK interface to connect, configure and operate Melnonex devices and channels.
    /// </summary>
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Stops the drawing line interval
        /// </summary>
        /// <param name="handle"></param>
        public void StopDrawLine(IntPtr handle)
        {
            // An unknown window handle is ignored. Drawing state is keyed by play port, not by
            // window handle, so the handle is first turned into its port.
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var port = windowHandlePlayPortMap[handle];
                // Removing the port's entry is what stops the line. A port with no entry is left
                // as it is.
                playPortToDrawLineMap.Remove(port);
            }
        }

        /// <summary>
        /// Starts the drawing rectangle interval
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="rectangleProperties"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void StartDrawRectangle(IntPtr handle, RectangleProperties rectangleProperties, double width, double height)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var port = windowHandlePlayPortMap[handle];
                // The indexer replaces any rectangle already set for this port, so each port holds
                // at most one rectangle.
                this.playPortToDrawRectangleMap[port] = rectangleProperties;
                // The view box size is a single adapter field, not a per-port value, so the latest
                // StartDrawRectangle call sets the size used with every port's rectangle.
                this._viewBoxWidth = width;
                this._viewBoxHeight = height;
            }
        }

        /// <summary>
        /// Stops the drawing rectangle interval
        /// </summary>
        /// <param name="handle"></param>
        public void StopDrawRectangle(IntPtr handle)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var port = windowHandlePlayPortMap[handle];
                // Only this port's rectangle is dropped. The shared view box size stays as it was.
                playPortToDrawRectangleMap.Remove(port);
            }
        }

        /// <summary>
        /// Start drawing the detection regions for the fisheye type mounting surface over the video.
        /// </summary>
        /// <param name="portHandle"></param>
        /// <param name="parameters"></param>
        public void StartDrawFisheyeRegion(int portHandle, FisheyeParameters parameters)
        {
            // Set the line drawing interval
            var fisheyeDrawingData = new FisheyeDrawingData
            {
                DrawingProperties = FisheyeDrawingProperties.ByVisualization(parameters.Visualization),
                PortHandle = portHandle,
                WarpPoints = new ConcurrentDictionary<int, List<FISHEYE_POINT2D>>()
            };

            // UpdateWarpPoints runs on the new data before it is stored, so the entry is placed in
            // the map only after that call returns.
            UpdateWarpPoints(fisheyeDrawingData);
            // Assigning through the indexer replaces any fisheye drawing data already held for
            // this port.
            playPortToFisheyeDataMap[portHandle] = fisheyeDrawingData;
        }

        /// <summary>
        /// Stop drawing the detection regions for the fisheye type mounting surface over the video.
        /// </summary>
        /// <param name="portHandle"></param>
        public void StopDrawRegion(int portHandle)
        {
            // Cancel the line drawing interval
            playPortToFisheyeDataMap.Remove(portHandle);
        }

        /// <summary>
        /// Add TextDraw item
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="text"></param>
        public void AddTextDraw(IntPtr handle, ITextRectangle text)
        {
            // Text for an unknown window handle is silently dropped.
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var port = windowHandlePlayPortMap[handle];
                // A missing key and a key that maps to null both end with a new empty list, so the
                // Add below never runs on null.
                if (playPortToMessageInfoMap.ContainsKey(port))
                {
                    if (playPortToMessageInfoMap[port] == null)
                        playPortToMessageInfoMap[port] = new List<ITextRectangle>();
                }
                else
                {
                    playPortToMessageInfoMap[port] = new List<ITextRectangle>();
                }

                // Items pile up in call order and duplicates are kept. Only ClearTextDraw removes
                // them.
                playPortToMessageInfoMap[port].Add(text);
            }
        }

        /// <summary>
        /// Clear all the TextDraw items
        /// </summary>
        /// <param name="handle"></param>
        public void ClearTextDraw(IntPtr handle)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var port = windowHandlePlayPortMap[handle];
                // The whole list for the port is dropped in one TryRemove. A port with no list is
                // left unchanged.
                playPortToMessageInfoMap.TryRemove(port, out _);
            }
        }

        /// <summary>
        /// Execute PTZ operation
        /// </summary>
        /// <param name="device"></param>
        /// <param name="channel"></param>
        /// <param name="ptzOperation"></param>
        public void ExecutePtzOperation(Device device, Channel channel, PtzOperation ptzOperation)
        {
            // A null channel does nothing. The device argument is not read; the device always
            // comes from channel.Device.
            if (channel == null) return;

            // When the device has no SDK handle yet, the caller's thread blocks on ConnectDevice
            // with no cancellation until the connect task ends.
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                Task.WaitAll(this.ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password, CancellationToken.None, true));
            }

            // If the connect attempt did not add a handle, the command is dropped without an
            // error.
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out IntPtr deviceHandle)) return;

            // A stored zero handle also skips every command.
            if (deviceHandle != IntPtr.Zero)
            {
                // Each branch that calls the SDK stores the boolean result of PTZControl here.
                var isSuccess = false;

                // Commands that have no case below do nothing.
                switch (ptzOperation.Command)
                {
                    case PtzCommand.Left:
                        // For the four plain directions and for zoom, a command flagged
                        // IsFromMouseSimulator is counted as a success without a device call while
                        // the simulator switch is off. Commands without that flag are always sent.
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            // Start sends the stop flag as false. Velocity is truncated to int and
                            // passed as both speed arguments.
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFT_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            // Stopping sends the same control type with the stop flag set to true,
                            // so a start and its stop must name the same direction.
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFT_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.Right:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHT_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHT_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.Up:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.UP_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.UP_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.Down:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.DOWN_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.DOWN_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    // The diagonal moves skip the mouse-simulator gate. Their stop calls pass -1
                    // for both speed arguments instead of the velocity.
                    case PtzCommand.LeftDown:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFTDOWN, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFTDOWN, -1, -1, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.LeftUp:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFTTOP, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.LEFTTOP, -1, -1, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.RightDown:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHTDOWN, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHTDOWN, -1, -1, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.RightUp:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHTTOP, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RIGHTTOP, -1, -1, 0, true, IntPtr.Zero);
                        }
                        break;
                    // Zoom in and zoom out use the same mouse-simulator gate as the plain
                    // directions.
                    case PtzCommand.ZoomIn:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.ZOOM_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.ZOOM_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.ZoomOut:
                        if (ptzOperation.IsFromMouseSimulator && !_isMouseSimulatorActivated)
                        {
                            isSuccess = true;
                        }
                        else if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.ZOOM_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.ZOOM_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    // Focus and iris follow the start/stop pattern with no simulator gate.
                    // FocusNear maps to FOCUS_DEC_CONTROL and FocusFar to FOCUS_ADD_CONTROL.
                    case PtzCommand.FocusNear:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FOCUS_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FOCUS_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.FocusFar:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FOCUS_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FOCUS_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.IrisOpen:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.APERTURE_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.APERTURE_ADD_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.IrisClose:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.APERTURE_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, false, IntPtr.Zero);
                        }
                        else
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.APERTURE_DEC_CONTROL, (int)ptzOperation.Velocity, (int)ptzOperation.Velocity, 0, true, IntPtr.Zero);
                        }
                        break;
                    // Preset commands pass 0 as the first argument and the preset number as the
                    // second. They have no stop variant.
                    case PtzCommand.MoveToPreset:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.POINT_MOVE_CONTROL, 0, (int)ptzOperation.PtzPresetNumber, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.SetPreset:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.POINT_SET_CONTROL, 0, (int)ptzOperation.PtzPresetNumber, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.RemovePreset:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.POINT_DEL_CONTROL, 0, (int)ptzOperation.PtzPresetNumber, 0, false, IntPtr.Zero);
                        break;
                    // Cruise, line-scan and border commands send only the control type, with all
                    // numeric arguments set to zero.
                    case PtzCommand.StartPanCruise:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.STARTPANCRUISE, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.StopPanCruise:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.STOPPANCRUISE, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.StartLineScan:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.STARTLINESCAN, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.StopLineScan:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.CLOSELINESCAN, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.SetLeftBorder:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.SETLEFTBORDER, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.SetRightBorder:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.SETRIGHTBORDER, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    // Patrol commands pass the pattern number as the first argument. Starting,
                    // stopping, deleting and recording differ only in the control type.
                    case PtzCommand.StartPatrol:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.RUNMODE, (int)ptzOperation.Pattern, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.ExitPatrol:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.STOPMODE, (int)ptzOperation.Pattern, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.DeletePatrol:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.DELETEMODE, (int)ptzOperation.Pattern, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.RecordPatrol:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.SETMODESTART, (int)ptzOperation.Pattern, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.StopRecordPatrol:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.SETMODESTOP, (int)ptzOperation.Pattern, 0, 0, false, IntPtr.Zero);
                        break;
                    // Tour editing passes the tour number first and the preset number second.
                    case PtzCommand.AddPresetToTour:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.ADDTOLOOP, (int)ptzOperation.PtzTourNumber, (int)ptzOperation.PtzPresetNumber, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.RemovePresetFromTour:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.DELFROMLOOP, (int)ptzOperation.PtzTourNumber, (int)ptzOperation.PtzPresetNumber, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.PlayPtzTour:
                        // Tours are played by this adapter's own timers, not by a single device
                        // command. A tour number not found in channel.PtzTours does nothing.
                        var ptzTour = channel.PtzTours.FirstOrDefault(t => t.Number == ptzOperation.PtzTourNumber);
                        if (ptzTour != null)
                        {
                            // Any timer still running for this channel is disposed first, so two
                            // timer chains never step the same channel. RunPtzTour overwrites the
                            // dictionary entry.
                            if (ptzPlayingTourTimer.TryGetValue(channel.Id, out Timer previousTimer))
                            {
                                previousTimer.Dispose();
                            }

                            // The PtzTour object itself is stored, and its CurrentTourIndex is
                            // only reset when out of range. Replaying a tour therefore resumes at
                            // the stored index instead of at the first preset.
                            ptzPlayingTour[channel.Id] = ptzTour;
                            // The first preset move runs at once on the calling thread. Each later
                            // step runs on a timer thread.
                            RunPtzTour(channel);
                        }
                        break;
                    case PtzCommand.StopPlayPtzTour:
                        // Stopping disposes the pending timer. Removing the tour entry below also
                        // makes any later RunPtzTour call for this channel return without moving
                        // the camera.
                        if (ptzPlayingTourTimer.TryGetValue(channel.Id, out Timer timer))
                        {
                            timer.Dispose();
                        }

                        ptzPlayingTour.Remove(channel.Id);
                        ptzPlayingTourTimer.Remove(channel.Id);
                        break;
                    case PtzCommand.OpenMenu:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.OPENMENU, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.CloseMenu:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.CLOSEMENU, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuConfirm:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENUOK, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuCancel:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENUCANCEL, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuLeft:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENULEFT, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuRight:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENURIGHT, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuDown:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENUDOWN, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.MenuUp:
                        isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.MENUUP, 0, 0, 0, false, IntPtr.Zero);
                        break;
                    case PtzCommand.SwitchMouseSimulator:
                        // Only the flag read by the direction and zoom cases changes. No device
                        // call is made.
                        _isMouseSimulatorActivated = ptzOperation.IsMouseSimulatorActivated;
                        isSuccess = true;
                        break;
                    case PtzCommand.Switch3dPosition:
                        // The 3D position flag is stored here but is not read anywhere in this
                        // method.
                        _is3DPositionActivated = ptzOperation.Is3dPositionActivated;
                        isSuccess = true;
                        break;
                    // ProportionZoomIn and ProportionZoomDown send the same FASTGOTO call with the
                    // X and Y coordinates and the zoom value. Nothing is sent when IsStart is
                    // false.
                    case PtzCommand.ProportionZoomIn:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FASTGOTO, ptzOperation.XCoordinate, ptzOperation.YCoordinate, ptzOperation.Zoom, false, IntPtr.Zero);
                        }
                        break;
                    case PtzCommand.ProportionZoomDown:
                        if (ptzOperation.IsStart)
                        {
                            isSuccess = NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.FASTGOTO, ptzOperation.XCoordinate, ptzOperation.YCoordinate, ptzOperation.Zoom, false, IntPtr.Zero);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Timer callback for tour playback. Each call moves the camera to one preset and schedules
        /// exactly one more call, so the tour runs as a chain of one-shot timers.
        /// </summary>
        void RunPtzTour(object state)
        {
            // A state that is not a Channel is ignored and ends the chain.
            if (state is Channel channel)
            {
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out IntPtr deviceHandle)) return;

                if (deviceHandle != IntPtr.Zero)
                {
                    if (ptzPlayingTour.TryGetValue(channel.Id, out PtzTour ptzTour))
                    {
                        // An empty preset list ends the chain, because no new timer is created.
                        if (ptzTour.PresetList.Count <= 0) return;

                        // The index wraps so the tour loops. For example, with 3 presets an index
                        // of 3 becomes 0, and a negative index also restarts at 0.
                        if (ptzTour.CurrentTourIndex >= ptzTour.PresetList.Count || ptzTour.CurrentTourIndex < 0)
                        {
                            ptzTour.CurrentTourIndex = 0;
                        }

                        var ptzTourItem = ptzTour.PresetList[ptzTour.CurrentTourIndex];
                        // The index is advanced before the move and kept on the tour object, so
                        // the next timer call takes the following preset.
                        ptzTour.CurrentTourIndex++;

                        NETClient.PTZControl(deviceHandle, channel.Number, EM_EXTPTZ_ControlType.POINT_MOVE_CONTROL, 0, ptzTourItem.Preset.Number, 0, false, IntPtr.Zero);
                        // The item's Time is read as seconds and multiplied by 1000 for the
                        // timer's due time, and a period of Infinite makes it fire once. For
                        // example, Time 5 gives one call after 5000 ms.
                        ptzPlayingTourTimer[channel.Id] = new Timer(RunPtzTour, channel, ptzTourItem.Time * 1000, Timeout.Infinite);
                    }
                }
            }
        }

        /// <summary>
        /// Start intelligent decompression
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handle"></param>
        /// <param name="parameters"></param>
        public void StartFishEye(Channel channel, IntPtr handle, FisheyeParameters parameters)
        {
            // An unknown window handle does nothing.
            if (windowHandlePlayPortMap.TryGetValue(handle, out int port))
            {
                // Fisheye setup on a port happens only once until StopPortFisheye removes its
                // parameters. Later calls only pass the new parameters to ChangeFisheyeParameters.
                if (portHandleFisheyeParams.ContainsKey(port))
                {
                    ChangeFisheyeParameters(channel, port, parameters);
                    return;
                }

                // A None type with no existing setup leaves the port untouched.
                if (parameters.Type != FisheyeType.None)
                {
                    // Devices in compatibility mode skip this step. StopPortFisheye turns the same
                    // two drawer types back on only when the device is not in compatibility mode
                    // and the system setting allows it.
                    if (!channel.Device.CompatibilityMode)
                    {
                        // Disable smart detection to prevent conflicts in the region when activating fisheye
                        PlaySDKClass.PLAY_SetIvsEnable(port, IVSDRAWER_TYPE.IVSDRAWER_RULE, false);
                        PlaySDKClass.PLAY_SetIvsEnable(port, IVSDRAWER_TYPE.IVSDRAWER_SMARTMOTION, false);
                    }

                    // Initializing Fisheye Parameters
                    FISHEYE_OPTPARAM fisheyeParameters = InitializeFisheyeParameters(parameters);
                    // The parameters are stored before any SDK call. Each failure path below calls
                    // CleanupFisheyeParameters on them and removes this entry.
                    portHandleFisheyeParams[port] = fisheyeParameters;

                    // Setting the Fisheye Callback
                    PlaySDKClass.CbFishEyeInfoFun fishEyeInfoCb = FishEyeInfoCallback;
                    // The delegate is stored in portHandleFisheyeCallback once registration
                    // succeeds. Keeping it referenced prevents the garbage collector from
                    // collecting it while native code may still call it.
                    if (!PlaySDKClass.PLAY_SetFishEyeInfoCallBack(port, fishEyeInfoCb, 0))
                    {
                        CleanupFisheyeParameters(fisheyeParameters);
                        portHandleFisheyeParams.Remove(port);
                        throw HandleDeviceError(channel.Device);
                    }
                    portHandleFisheyeCallback[port] = fishEyeInfoCb;

                    // Start Fisheye
                    if (!PlaySDKClass.PLAY_StartFisheye(port))
                    {
                        // If starting fails, the callback is unregistered by passing null, and
                        // then the stored state is cleaned and removed.
                        PlaySDKClass.PLAY_SetFishEyeInfoCallBack(port, null, 0);
                        CleanupFisheyeParameters(fisheyeParameters);
                        portHandleFisheyeParams.Remove(port);
                        portHandleFisheyeCallback.Remove(port);

                        throw HandleDeviceError(channel.Device);
                    }

                    // Fisheye parameters configuration
                    portHandleFisheyeParamsFirstCall[port] = channel;
                    portHandleFisheyeChannels[port] = channel;

                    if (!PlaySDKClass.PLAY_OptFisheyeParams(port, FISHEYE_OPERATETYPE.FISHEYE_SETPARAM, ref fisheyeParameters))
                    {
                        // Unlike the two earlier failure paths, the exception is built before the
                        // cleanup calls run.
                        var ex = HandleDeviceError(channel.Device);
                        PlaySDKClass.PLAY_SetFishEyeInfoCallBack(port, null, 0);
                        CleanupFisheyeParameters(fisheyeParameters);
                        portHandleFisheyeParams.Remove(port);
                        portHandleFisheyeCallback.Remove(port);
                        throw ex;
                    }

                    // Set the attention interval
                    StopDrawRegion(port);
                    // StopDrawRegion first drops any old region data, so the drawing is rebuilt
                    // from the new parameters.
                    StartDrawFisheyeRegion(port, parameters);
                }

            }
        }

        /// <summary>
        /// Start probing external corrections
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handle"></param>
        /// <param name="continuationTask"></param>
        public void ProbeFishEye(Channel channel, IntPtr handle, Task continuationTask)
        {
            // Registers FishEyeProbeCallBack on the port and stores the channel and continuation
            // task, keyed by port, alongside the delegate.
            if (windowHandlePlayPortMap.TryGetValue(handle, out int port))
            {
                // Setting the Fisheye Callback
                PlaySDKClass.CbFishEyeInfoFun fishEyeInfoCb = FishEyeProbeCallBack;
                if (!PlaySDKClass.PLAY_SetFishEyeInfoCallBack(port, fishEyeInfoCb, 0))
                {
                    // On failure, any probe delegate left from an earlier call for this port is
                    // removed before the exception is thrown.
                    portHandleProbeFisheyeCallback.Remove(port);
                    throw HandleDeviceError(channel.Device);
                }

                // Storing the delegate keeps it referenced while the native side holds it.
                portHandleProbeFisheyeCallback[port] = fishEyeInfoCb;

                portHandleProbeFisheyeChannel[port] = channel;
                portHandleProbeFisheyeContinuationTask[port] = continuationTask;
            }
        }

        /// <summary>
        /// Stop intelligent decompression
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handle"></param>
        public void StopFisheye(Channel channel, IntPtr handle)
        {
            // An unknown window handle does nothing.
            if (windowHandlePlayPortMap.TryGetValue(handle, out int port))
            {
                StopPortFisheye(channel, port);
            }
        }

        private void StopPortFisheye(Channel channel, int portHandle)
        {
            // Only ports that StartFishEye set up are stopped. Other ports do nothing.
            if (portHandleFisheyeParams.TryGetValue(portHandle, out FISHEYE_OPTPARAM fisheyeOption))
            {
                // A failed stop throws before any map is touched, so the port stays registered and
                // a later call can try again.
                if (!PlaySDKClass.PLAY_StopFisheye(portHandle))
                {
                    throw HandleDeviceError(channel.Device);
                }

                // The callback is unregistered only if one was stored. A failure there throws
                // while the parameters are still held.
                if (portHandleFisheyeCallback.TryGetValue(portHandle, out _))
                {
                    if (!PlaySDKClass.PLAY_SetFishEyeInfoCallBack(portHandle, null, 0))
                    {
                        throw HandleDeviceError(channel.Device);
                    }

                    portHandleFisheyeCallback.Remove(portHandle);
                }

                // Freeing the parameters and removing the parameter and region entries makes the
                // next StartFishEye on this port do a full setup again.
                CleanupFisheyeParameters(fisheyeOption);
                portHandleFisheyeParams.Remove(portHandle);
                playPortToFisheyeDataMap.Remove(portHandle);

                // Smart detection drawing is turned back on only when the system setting allows it
                // and the device is not in compatibility mode.
                if (this._systemSettings.IsIVSDrawerRuleEnabled && !channel.Device.CompatibilityMode)
                {
                    PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_RULE, true);
                    PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_SMARTMOTION, true);
                }
            }
        }

        /// <summary>
        /// Returns true only when the device capability query succeeds and reports fisheye. A null
        /// channel or device, a device flagged unsupported, or a device with no SDK handle all give
        /// false.
        /// </summary>
        private bool IsFisheye(Channel channel)
        {
            if (channel != null && channel.Device != null && !channel.Device.IsFisheyeUnsupported && deviceSDKIdMap.TryGetValue(channel.Device.Id, out IntPtr deviceHandle))
            {
                // The struct is boxed into an object because QueryNewSystemInfo takes the result
                // by ref as an object. It is unboxed after the call.
                object capsInfo = new CFG_CAP_VIDEOINPUT_INFO();
                if (!NETClient.QueryNewSystemInfo(deviceHandle, channel.Number, "devVideoInput.getCaps", ref capsInfo,
                        typeof(CFG_CAP_VIDEOINPUT_INFO), 1000))
                {
                    var ex = HandleDeviceError(channel.Device);

                    // Only this error code marks the device as fisheye-unsupported, so later calls
                    // skip the query through the check above. Other errors are logged and the
                    // query runs again on the next call.
                    if (ex.ErrorCode == unchecked((int)0x80000017))
                    {
                        channel.Device.IsFisheyeUnsupported = true;
                    }

                    logger.Error(ex, "Error while checking for fisheye status. Device {0} - {1}", channel.Device.Name, channel.Name);
                    return false;
                }

                var cfgCapVideoinputInfo = (CFG_CAP_VIDEOINPUT_INFO)capsInfo;

                // The answer comes from the bFishEye field of the returned capabilities.
                return cfgCapVideoinputInfo.bFishEye;
            }

            return false;
        }
    }
}
