/*
 * Drives fisheye dewarping, electronic pan/tilt/zoom, local audio playback and two-way talk for
 * video already playing in a window, all on the same partial adapter class. Each public call first
 * maps the window handle to a play port through windowHandlePlayPortMap, then looks up that port's
 * FisheyeDrawingData in playPortToFisheyeDataMap. Fisheye moves are sent to the play library as
 * EPTZ commands, and every move, zoom or stop ends by re-reading each region's outline into
 * WarpPoints, which feeds the overlay drawing and later hit tests. During a drag, ActiveRegion
 * holds the region the drag started in until StopFisheyeMovement clears it. The talk session lives
 * in _currentTalkHandle, and that handle gates both StartAudio and StartBidirectionalAudio.
 */
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using ValvoTec.Core.Utils;


namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Type None stops fisheye on the port. Any other type is applied only if the port already
        /// has stored parameters; an unknown port is left unchanged and no error is raised.
        /// </summary>
        private void ChangeFisheyeParameters(Channel channel, int portHandle, FisheyeParameters parameters)
        {
            if (parameters.Type == ValvoTec.Model.Devices.FisheyeType.None)
            {
                StopPortFisheye(channel, portHandle);
            }
            else if (portHandleFisheyeParams.TryGetValue(portHandle, out var fePar))
            {
                // A visualization that does not support the requested mount type is replaced with
                // Circle, so the mapping lookups below always receive a valid pairing.
                if(!AllowedVisualizationsByType[parameters.Visualization].Contains(parameters.Type))
                {
                    parameters.Visualization = FisheyeVisualization.Circle;
                }
                fePar.mainMountMode = FisheyeMountMap[parameters.Type];
                fePar.mainCalibrateMode = FisheyeVisualizationMap[parameters.Visualization];
                // If fisheye cannot start, the port's fisheye state is torn down before throwing:
                // the info callback is cleared, unmanaged buffers are freed and both map entries
                // are removed. A later call then finds no entry and does nothing.
                if (!PlaySDKClass.PLAY_StartFisheye(portHandle))
                {
                    PlaySDKClass.PLAY_SetFishEyeInfoCallBack(portHandle, null, 0);
                    CleanupFisheyeParameters(fePar);
                    portHandleFisheyeParams.Remove(portHandle);
                    portHandleFisheyeCallback.Remove(portHandle);
                    throw HandleDeviceError(channel.Device);
                }

                // A false return only counts as a failure when the port also reports a non-zero
                // last error.
                if (!PlaySDKClass.PLAY_OptFisheyeParams(portHandle, FISHEYE_OPERATETYPE.FISHEYE_SETPARAM, ref fePar) && PlaySDKClass.PLAY_GetLastError(portHandle) != 0)
                    throw HandlePlayError(portHandle);
                // Writes the updated modes back so later lookups see them.
                portHandleFisheyeParams[portHandle] = fePar;

                // The old overlay is stopped before the new one is drawn, so the overlay always
                // matches the current parameters.
                StopDrawRegion(portHandle);
                StartDrawFisheyeRegion(portHandle, parameters);
            }
        }
        /// <summary>
        /// Returns a parameter block that owns three unmanaged buffers: outputFormat, its nested
        /// subMode, and configParam. Every result must eventually go through
        /// CleanupFisheyeParameters, or those buffers leak.
        /// </summary>
        private FISHEYE_OPTPARAM InitializeFisheyeParameters(FisheyeParameters fisheyeParameters)
        {
            FISHEYE_OPTPARAM fisheyeParam = new FISHEYE_OPTPARAM
            {
                mainStreamSize = { h = 4096, w = 4096 },
                originX = 4096,
                originY = 4096,
                radius = 4096,
                mainMountMode = FisheyeMountMap[fisheyeParameters.Type],
                outputFormat = new IntPtr(),
            };
            fisheyeParam.outputFormat = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FISHEYE_OUTPUTFORMAT)));
            FISHEYE_OUTPUTFORMAT outputFormat = new FISHEYE_OUTPUTFORMAT
            {
                mainShowSize = { w = fisheyeParameters.ScreenWidth, h = fisheyeParameters.ScreenHeight },
                subMode = new IntPtr(),
            };

            // The sub-mode buffer holds nine FISHEYE_SUBMODE entries. It is referenced only
            // through the copy of outputFormat marshalled on the next line.
            outputFormat.subMode = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(FISHEYE_SUBMODE)) * 9);
            Marshal.StructureToPtr(outputFormat, fisheyeParam.outputFormat, true);
            fisheyeParam.configParam = new IntPtr();
            // configParam is allocated here but left unfilled, so its contents are whatever the
            // native side writes.
            fisheyeParam.configParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MHFPTZ_CONFIGPARAM)));
            fisheyeParam.mainCalibrateMode = FisheyeVisualizationMap[fisheyeParameters.Visualization];
            return fisheyeParam;
        }
        /// <summary>
        /// Reads the output format back out of unmanaged memory first, because subMode is reachable
        /// only through it. Freeing outputFormat first would lose that pointer.
        /// </summary>
        private void CleanupFisheyeParameters(FISHEYE_OPTPARAM fisheyeParam)
        {
            FISHEYE_OUTPUTFORMAT output = Marshal.PtrToStructure<FISHEYE_OUTPUTFORMAT>(
            fisheyeParam.outputFormat);
            Marshal.FreeHGlobal(output.subMode);
            Marshal.FreeHGlobal(fisheyeParam.outputFormat);
            Marshal.FreeHGlobal(fisheyeParam.configParam);
        }
        /// <summary>
        /// Zooms the window region under the normalized point (x, y), using a fixed step argument
        /// of 5. A handle with no play port, or a port without fisheye data, is ignored.
        /// </summary>
        public void SetFisheyeZoom(IntPtr handle, double x, double y, bool zoomIn)
        {
            if(windowHandlePlayPortMap.TryGetValue(handle, out var port) && playPortToFisheyeDataMap.TryGetValue(port, out var fisheyeData))
            {
                int regionNum = fisheyeData.DrawingProperties.GetRegionByPosition(x, y);
                FISHEYE_EPTZPARAM fePtz = new FISHEYE_EPTZPARAM()
                {
                    ePtzCmd = zoomIn ? FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_LARGE : FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_SMALL,
                    reserved0 = new int[6],
                    reserved1 = new int[7],
                    winId = regionNum,
                    arg1 = 5,
                };
                // A failed update is only logged, and only when the error code is non-zero. The
                // warp outlines are refreshed either way.
                if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                {
                    var val = HandleDeviceError(null);
                    if (val.ErrorCode != 0)
                        logger.Error(val);
                }
                UpdateWarpPoints(fisheyeData);
            }
        }
        /// <summary>
        /// Turns a drag around the centre of the main region into a signed origin-rotate amount.
        /// Positions are made relative to the main region's offset, and the centre sits at half its
        /// column and row share. The size is the current distance from the centre times 1400.
        /// Example with zero offsets and shares of 1: current (0.9, 0.5) with last delta (0, -0.1)
        /// gives previous (0.9, 0.6). Then atan2 of the current delta (0.4, 0) is 0, atan2 of the
        /// previous delta (0.4, 0.1) is about 0.245, and their difference is 0 or less, so the
        /// result is -(0.4 × 1400) = -560.
        /// </summary>
        private int GetFisheyeRotation(EptzCommandParameter eptzData, FisheyeDrawingProperties fisheyeProperties)
        {
            Tuple<double, double> offsets = fisheyeProperties.GetRegionOffsetRatio(fisheyeProperties.MainRegion);
            double previousXWithOffset = eptzData.CurrentX - eptzData.LastDeltaX - offsets.Item1;
            double previousYWithOffset = eptzData.CurrentY - eptzData.LastDeltaY - offsets.Item2;
            double currentXWithOffset = eptzData.CurrentX - offsets.Item1;
            double currentYWithOffset = eptzData.CurrentY - offsets.Item2;


            double halfMainWidth = fisheyeProperties.MainColumnShare / 2;
            double halfMainHeight = fisheyeProperties.MainRowShare / 2;
            double previousDeltaX = previousXWithOffset - halfMainWidth, previousDeltaY = previousYWithOffset - halfMainHeight;
            double currentDeltaX = currentXWithOffset - halfMainWidth, currentDeltaY = currentYWithOffset - halfMainHeight;

            // The variable named previousAngle holds the angle of the current point, and
            // currentAngle holds the angle of the previous point; the sign test below uses them in
            // that order.
            double previousAngle = Math.Atan2(currentDeltaY, currentDeltaX);
            double currentAngle = Math.Atan2(previousDeltaY, previousDeltaX);
            // These two branches only apply when both points are on the left half, where atan2
            // jumps between +π and -π. Adding or subtracting 2π keeps the angle difference
            // continuous when the drag crosses the horizontal centre line there.
            if (previousYWithOffset > fisheyeProperties.MainRowShare / 2.0 && previousXWithOffset <= fisheyeProperties.MainColumnShare / 2.0 && currentYWithOffset <= fisheyeProperties.MainRowShare / 2.0 && currentXWithOffset <= fisheyeProperties.MainColumnShare / 2.0)
                previousAngle += 2 * Math.PI;
            else if (previousYWithOffset <= fisheyeProperties.MainRowShare / 2.0 && previousXWithOffset <= fisheyeProperties.MainColumnShare / 2.0 && currentYWithOffset > fisheyeProperties.MainRowShare / 2.0 && currentXWithOffset <= fisheyeProperties.MainColumnShare / 2.0)
                previousAngle -= 2 * Math.PI;
            double distanceWithOffset = Math.Sqrt((Math.Pow(currentDeltaX, 2) + Math.Pow(currentDeltaY, 2)));

            double retval = distanceWithOffset * 1400;
            if (previousAngle - currentAngle <= 0)
                retval *= -1;
            return (int)retval;
        }
        /// <summary>
        /// Bounds are inclusive, so a point exactly on the main region's edge still counts as
        /// inside. Coordinates are normalized window ratios shifted by the main region's offset.
        /// </summary>
        private bool IsPointInMainRegion(EptzCommandParameter eptzData, FisheyeDrawingProperties fisheyeProperties)
        {
            Tuple<double, double> offsets = fisheyeProperties.GetRegionOffsetRatio(fisheyeProperties.MainRegion);
            double currentXWithOffset = eptzData.CurrentX - offsets.Item1;
            double currentYWithOffset = eptzData.CurrentY - offsets.Item2;
            if (currentXWithOffset > fisheyeProperties.MainColumnShare || currentYWithOffset > fisheyeProperties.MainRowShare
                || currentXWithOffset < 0 || currentYWithOffset < 0)
                return false;
            return true;
        }
        /// <summary>
        /// Asks the play library for each region's current outline; arg1 is 1 for a panoramic warp
        /// and 0 otherwise. A region whose query fails with a non-zero error is skipped. A region
        /// that returns no pointer keeps its previous outline. A failure with error code zero still
        /// goes on to read the outline.
        /// </summary>
        private void UpdateWarpPoints(FisheyeDrawingData fisheyeData)
        {
            for (int i = 0; i < fisheyeData.DrawingProperties.NumberOfRegions; i++)
            {
                FISHEYE_EPTZPARAM fePtz = new FISHEYE_EPTZPARAM()
                {
                    ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_GET_CUR_REGION,
                    reserved0 = new int[6],
                    reserved1 = new int[7],
                    winId = i,
                    arg1 = fisheyeData.DrawingProperties.WarpIsPanoramic ? 1 : 0,
                };
                if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(fisheyeData.PortHandle, ref fePtz, false))
                {
                    var val = HandleDeviceError(null);
                    if (val.ErrorCode != 0)
                    {
                        logger.Error(val);
                        continue;
                    }
                }
                if(fePtz.pArg != IntPtr.Zero)
                {
                    // Copies a fixed block of 32 × 5 points from native memory into a managed
                    // list. Unused slots show up as the (0,0) and (-1,-1) markers filtered out in
                    // AdjustWarpPoints.
                    List<FISHEYE_POINT2D> result = this.PtrToArray<FISHEYE_POINT2D>(fePtz.pArg, 32 * 5);
                    fisheyeData.WarpPoints[i] = result;
                }
            }

        }
        /// <summary>
        /// Converts a region's stored outline into pixel coordinates inside the main region. It
        /// returns an empty list when the warp is not drawn or the region has no points.
        /// </summary>
        private List<PointF> AdjustWarpPoints(FisheyeDrawingData fisheyeData, int regionNumber, double currentWidth, double currentHeigth)
        {
            List<PointF> polygonPoints = new List<PointF>();
            FisheyeDrawingProperties fisheyeProperties = fisheyeData.DrawingProperties;
            List<FISHEYE_POINT2D> fe2d = null;
            if (fisheyeProperties.WarpIsDrawn && fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.TryGetValue(regionNumber, out fe2d))
            {

                double mainWidth = currentWidth * fisheyeProperties.MainColumnShare, mainHeight = currentHeigth * fisheyeProperties.MainRowShare;
                Tuple<double, double> offsets = fisheyeProperties.GetRegionOffsetRatio(fisheyeProperties.MainRegion);
                double xOffset = currentWidth * offsets.Item1, yOffset = currentHeigth * offsets.Item2;
                float pointX = -1, pointY = -1;
                for (int i = 0; i < fe2d.Count; i++)
                {
                    // (0,0) and (-1,-1) entries are padding in the fixed-size block, not vertices.
                    if (fe2d[i].x == 0 && fe2d[i].y == 0)
                        continue;
                    if (fe2d[i].x == -1 && fe2d[i].y == -1)
                        continue;
                    // Coordinates are scaled so that 8191 maps to the full main-region width or
                    // height, then shifted by the main region's offset. Example: width 1000,
                    // column share 0.5 and offset ratio 0.25 give mainWidth 500 and xOffset 250,
                    // so x = 8191 becomes 750 and x = 0 becomes 250.
                    pointX = (float)(fe2d[i].x * mainWidth / (double)8191 + xOffset);
                    pointY = (float)(fe2d[i].y * mainHeight / (double)8191 + yOffset);
                    polygonPoints.Add(new PointF(pointX, pointY));
                }
            }
            return polygonPoints;
        }
        /// <summary>
        /// Hit-tests the drag's starting point, scaled to pixels, against each region's outline in
        /// dictionary order and returns the first region that contains it. It falls back to
        /// MainRegion when nothing matches or no outlines exist.
        /// </summary>
        private int GetRegionByWarp(FisheyeDrawingData drawingData, EptzCommandParameter eptzData)
        {
            if (drawingData.WarpPoints != null && drawingData.WarpPoints.Count > 0)
            {
                foreach (var warpData in drawingData.WarpPoints)
                {
                    var regionNum = warpData.Key;
                    var warpPoints = AdjustWarpPoints(drawingData, regionNum, eptzData.CurrentWidth, eptzData.CurrentHeight);
                    var initialPoint = new PointF((float)(eptzData.InitialX * eptzData.CurrentWidth), (float)(eptzData.InitialY * eptzData.CurrentHeight));
                    if (IsInPolygon(warpPoints.ToArray(), initialPoint))
                    {
                        return regionNum;
                    }
                }
            }
            return drawingData.DrawingProperties.MainRegion;
        }
        /// <summary>
        /// Moves the sub-region outline drawn inside the main view in two steps. It first reads the
        /// region's current position into arg2/arg3 with GET_CUR_REGION, then writes it back with
        /// SET_CUR_REGION after adding the scaled deltas. winId keeps its default value when no
        /// region is active.
        /// </summary>
        private void MoveWarpRegionInMain(EptzCommandParameter eptzData, FisheyeDrawingData drawingData, int portHandle)
        {
            FISHEYE_EPTZPARAM fePtz = new FISHEYE_EPTZPARAM();
            if (drawingData.ActiveRegion.HasValue)
                fePtz.winId = drawingData.ActiveRegion.Value;
            fePtz.reserved0 = new int[6];
            fePtz.reserved1 = new int[7];
            fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_GET_CUR_REGION;
            fePtz.arg1 = drawingData.DrawingProperties.WarpIsPanoramic ? 2 : 0;
            
            double multModifier;
            if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(portHandle, ref fePtz, false))
            {
                var val = HandleDeviceError(null);
                if (val.ErrorCode != 0)
                    logger.Error(val);
             }
            fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_SET_CUR_REGION;
            // Vertical movement gets an extra factor of 3. Example: non-panoramic (0.5) with
            // DeltaX 10 and DeltaY 10 adds 5 and 15; panoramic (6) with the same deltas adds 60
            // and 180. The set is sent even if the get failed, in which case the values read back
            // are unchanged.
            multModifier = drawingData.DrawingProperties.WarpIsPanoramic ? 6 : 0.5;
            fePtz.arg2 = (int)(eptzData.DeltaX * multModifier + fePtz.arg2);
            fePtz.arg3 = (int)(eptzData.DeltaY * multModifier * 3 + fePtz.arg3);
            if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(portHandle, ref fePtz, false))
            {
                var val = HandleDeviceError(null);
                if (val.ErrorCode != 0)
                    logger.Error(val);
            }
        }
        /// <summary>
        /// Handles one step of a drag. It chooses between rotating the whole image, moving a
        /// sub-region's outline, or panning a region, based on the region under the drag's starting
        /// point and the warp and visualization modes. Unknown handles are ignored.
        /// </summary>
        public void MoveFisheye(IntPtr handle, EptzCommandParameter eptzData)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var port))
                if(playPortToFisheyeDataMap.TryGetValue(port, out var fisheyeData))
                {
                    int regionNum = fisheyeData.DrawingProperties.GetRegionByPosition(eptzData.InitialX, eptzData.InitialY);
                    FISHEYE_EPTZPARAM fePtz = new FISHEYE_EPTZPARAM();
                    fePtz.winId = regionNum;
                    fePtz.reserved0 = new int[6];
                    fePtz.reserved1 = new int[7];
                    // Case 1: the drag started in the main region of a non-panoramic warp. A point
                    // outside the main region stops here, and warp points are not refreshed.
                    if (regionNum == fisheyeData.DrawingProperties.MainRegion && !fisheyeData.DrawingProperties.WarpIsPanoramic)
                    {
                        if (!IsPointInMainRegion(eptzData, fisheyeData.DrawingProperties))
                        {
                            return;
                        }
                        // The struct is rebuilt here, so winId and the reserved arrays return to
                        // their defaults for the commands in this branch.
                        fePtz = new FISHEYE_EPTZPARAM();
                        fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_GET_CUR_REGION;
                        fePtz.arg1 = fisheyeData.DrawingProperties.WarpIsPanoramic ? 1 : 0;
                        if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                        {
                            var val = HandleDeviceError(null);
                            if (val.ErrorCode != 0)
                                logger.Error(val);
                        }
                        // The region is chosen once, on the first step of a drag, and kept until
                        // StopFisheyeMovement clears it. A drag that starts on a sub-region
                        // outline therefore keeps moving that outline even if the pointer leaves
                        // it.
                        if (!fisheyeData.ActiveRegion.HasValue)
                            fisheyeData.ActiveRegion = GetRegionByWarp(fisheyeData, eptzData);
                        if (fisheyeData.ActiveRegion.HasValue && fisheyeData.ActiveRegion.Value != fisheyeData.DrawingProperties.MainRegion)
                        {
                            MoveWarpRegionInMain(eptzData, fisheyeData, port);
                        }
                        else
                        {
                            // With no sub-region hit, the drag rotates the image around its
                            // centre, using the signed amount from GetFisheyeRotation.
                            fePtz = new FISHEYE_EPTZPARAM();
                            fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_ORIGIN_ROTATE;
                            fePtz.arg1 = GetFisheyeRotation(eptzData, fisheyeData.DrawingProperties);
                            if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                            {
                                var val = HandleDeviceError(null);
                                if (val.ErrorCode != 0)
                                    logger.Error(val);
                            }
                        }
                    }
                    else if (eptzData.DeltaX != 0 || eptzData.DeltaY != 0)
                    {
                        // && binds tighter than ||. A Panoramic visualization therefore enters
                        // this branch for any region, while a panoramic warp enters it only when
                        // the drag started in the main region.
                        if(regionNum == fisheyeData.DrawingProperties.MainRegion && fisheyeData.DrawingProperties.WarpIsPanoramic || fisheyeData.DrawingProperties.Visualization == FisheyeVisualization.Panoramic)
                        {
                            if (!fisheyeData.ActiveRegion.HasValue)
                                fisheyeData.ActiveRegion = GetRegionByWarp(fisheyeData, eptzData);
                            if (fisheyeData.ActiveRegion.HasValue && fisheyeData.ActiveRegion.Value != fisheyeData.DrawingProperties.MainRegion)
                            {
                                MoveWarpRegionInMain(eptzData, fisheyeData, port);
                            }
                            else
                            {
                                fePtz.ePtzCmd = PtzCommandToEptzCommand(eptzData.Type);
                                // Up and down steps use 100 plus the absolute vertical delta, and
                                // other directions use five times the absolute horizontal delta.
                                // Example: DeltaY -20 gives 120; DeltaX 8 gives 40.
                                fePtz.arg1 = fePtz.ePtzCmd == FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_UP || fePtz.ePtzCmd == FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_DOWN
                                ? (int)(100 + Math.Abs(eptzData.DeltaY))
                                    : (int)(5 * Math.Abs(eptzData.DeltaX));
                                if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                                {
                                    var val = HandleDeviceError(null);
                                    if (val.ErrorCode != 0)
                                        logger.Error(val);
                                }
                            }
                        }
                        else
                        {
                            // Other regions are panned by reading their current position (arg1 2)
                            // and adding DeltaX and twice DeltaY. A step with zero deltas sends no
                            // command, but the warp points are still refreshed.
                            fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_GET_CUR_REGION;
                            fePtz.arg1 = 2;
                            if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                            {
                                var val = HandleDeviceError(null);
                                if (val.ErrorCode != 0)
                                    logger.Error(val);
                            }
                            fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_SET_CUR_REGION;
                            fePtz.arg2 = (int)(eptzData.DeltaX + fePtz.arg2);
                            fePtz.arg3 = (int)(eptzData.DeltaY * 2 + fePtz.arg3);
                            if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                            {
                                var val = HandleDeviceError(null);
                                if (val.ErrorCode != 0)
                                    logger.Error(val);
                            }
                        }
                    }
                    UpdateWarpPoints(fisheyeData);
                }
        }
        /// <summary>
        /// Ends a drag. It sends a SET_CUR_REGION with arg1 1 and zero offsets to the latched
        /// region, or to the region under the start point if none was latched. It then clears
        /// ActiveRegion so the next drag picks its region again.
        /// </summary>
        public void StopFisheyeMovement(IntPtr handle, EptzCommandParameter eptzData)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var port))
                if (playPortToFisheyeDataMap.TryGetValue(port, out var fisheyeData))
                {
                    int regionNum = fisheyeData.DrawingProperties.GetRegionByPosition(eptzData.InitialX, eptzData.InitialY);
                    FISHEYE_EPTZPARAM fePtz = new FISHEYE_EPTZPARAM();
                    fePtz.winId = fisheyeData.ActiveRegion ?? regionNum;
                    fePtz.reserved0 = new int[6];
                    fePtz.reserved1 = new int[7];
                    fePtz.ePtzCmd = FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_SET_CUR_REGION;
                    fePtz.arg1 = 1;
                    fePtz.arg2 = 0;
                    fePtz.arg3 = 0;
                    if (!PlaySDKClass.PLAY_FisheyeEptzUpdate(port, ref fePtz, false))
                    {
                        var val = HandleDeviceError(null);
                        if (val.ErrorCode != 0)
                            logger.Error(val);
                    }
                    fisheyeData.ActiveRegion = null;
                    UpdateWarpPoints(fisheyeData);
                }
        }

        /// <summary>
        /// Maps a 0–100 volume onto 0–65535, so 50 becomes 32767. All failures, including an
        /// unknown handle, are logged and never reach the caller. The lookup and the set run under
        /// arrowLock.
        /// </summary>
        public void SetVolume(nint handle, int volume)
        {
            try
            {
                lock (arrowLock)
                {
                    if (windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
                    {
                        uint niVolume = (uint)((65535 * volume) / 100);
                        if (!PlaySDKClass.PLAY_SetVolume(playPort, niVolume))
                        {
                            throw HandleDeviceError(null);
                        }
                    }
                    else
                    {
                        logger.Error("No play handle registered for thios handle.");
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"Error SetVolume - Handle: {handle}");
            }
        }
        public int GetVolume(nint handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
            {
                // This is the inverse of SetVolume with integer truncation, so a round trip can
                // lose one step: 32767 × 100 / 65535 gives 49, not 50. Unlike SetVolume, this
                // method does not take arrowLock.
                return (int)(PlaySDKClass.PLAY_GetVolume(playPort) * 100) / 65535;
            }
            else
            {
                logger.Error("No play handle registered for thios handle.");
                return 0; // Default to 0 if not found
            }
        }
        /// <summary>
        /// Local playback is refused while a talk session is open. An unknown handle is only
        /// logged, so the caller gets no error for it.
        /// </summary>
        public void StartAudio(nint handle)
        {
            if (_currentTalkHandle != IntPtr.Zero)
            {
                throw new DeviceException("AudioActivated");
            }

            if (windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
            {
                if (!PlaySDKClass.PLAY_PlaySound(playPort))
                {
                    throw HandleDeviceError(null);
                }
            }
            else
            {
                logger.Error("No play handle registered for thios handle.");
            }
        }
        /// <summary>
        /// Not tied to a window or port. It throws when the play library reports failure.
        /// </summary>
        public void StopAudio()
        {
            if (!PlaySDKClass.PLAY_StopSound())
            {
                throw HandleDeviceError(null);
            }
        }
        /// <summary>
        /// Opens a two-way talk session on the device that owns the channel. Any existing session
        /// is stopped first, using that device's login. Every failure returns false instead of
        /// throwing, unless StopBidirectionalAudio throws. Device capabilities are queried first,
        /// then encode type, speak mode, optional channel and transfer mode are set in that order,
        /// and only then do talk and recording start.
        /// </summary>
        public bool StartBidirectionalAudio(Channel channel, bool isByChannel = true)
        {
            // When no device matches, FirstOrDefault yields a default pair whose Value is null,
            // which the null check below catches.
            Device device = _connectedDevices.Where(d => channel != null && d.Value.Id == channel.DeviceId).FirstOrDefault().Value;
            if (_currentTalkHandle != IntPtr.Zero && device != null)
            {
                StopBidirectionalAudio(device);
            }

            // Still set here only when the channel's device could not be found, because a found
            // device has already been used to stop the old session.
            if (_currentTalkHandle != IntPtr.Zero)
            {
                logger.Warn("A bidirectional audio session is already active.");
                return false;
            }

            if (channel == null)
            {
                logger.Warn("Invalid channel reference. The audio session cannot be started.");
                return false;
            }

            if (device == null)
            {
                logger.Warn("Invalid device reference. Unable to establish a bidirectional audio session.");
                return false;
            }

            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId) && loginId != IntPtr.Zero)
            {
                nint ptrValue = IntPtr.Zero;
                nint talkEncodeTypePtr = IntPtr.Zero;
                nint talkSpeakModePtr = IntPtr.Zero;
                nint talkTransferModePtr = IntPtr.Zero;
                nint talkChannelPtr = IntPtr.Zero;

                try
                {
                    // Query supported audio formats.
                    int queryDevTalkFormatSize = Marshal.SizeOf(typeof(DHDEV_TALKFORMAT_LIST));
                    ptrValue = Marshal.AllocHGlobal(queryDevTalkFormatSize);
                    int err = 0;
                    
                    // Query type 9 with a 5000 timeout fills the talk-format list. A device
                    // reporting zero supported formats skips the setup and ends at the final
                    // return false.
                    bool bRet = NetSDKClass.CLIENT_QueryDevState(loginId, 9, ptrValue, queryDevTalkFormatSize, ref err, 5000);
                    if (!bRet)
                    {
                        logger.Warn("Failed to retrieve supported audio formats from the device.");
                        return false;
                    }

                    DHDEV_TALKFORMAT_LIST res = Marshal.PtrToStructure<DHDEV_TALKFORMAT_LIST>(ptrValue);

                    if (res.nSupportNum > 0)
                    {
                        // Configure talk encoding parameters.
                        NET_DEV_TALKDECODE_INFO talkEncode = new NET_DEV_TALKDECODE_INFO
                        {
                            encodeType = EM_TALK_CODING_TYPE.PCM,
                            dwSampleRate = 8000,
                            nAudioBit = AudioBit,
                            nPacketPeriod = PacketPeriod,
                            reserved = new byte[60] // Explicitly initialize reserved field to avoid heap overflow issues.
                        };

                        talkEncodeTypePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_DEV_TALKDECODE_INFO)));
                        Marshal.StructureToPtr(talkEncode, talkEncodeTypePtr, true);

                        if (!NetSDKCS.NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.TALK_ENCODE_TYPE, talkEncodeTypePtr))
                        {
                            logger.Warn("Failed to set talk encoding type.");
                            return false;
                        }

                        // Configure talk speaking mode.
                        NET_SPEAK_PARAM talkSpeakMode = new NET_SPEAK_PARAM
                        {
                            dwSize = (uint)Marshal.SizeOf(typeof(NET_SPEAK_PARAM)),
                            nMode = 0,
                            bEnableWait = false,
                            nSpeakerChannel = 0
                        };

                        talkSpeakModePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_SPEAK_PARAM)));
                        Marshal.StructureToPtr(talkSpeakMode, talkSpeakModePtr, true);

                        if (!NetSDKCS.NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.TALK_SPEAK_PARAM, talkSpeakModePtr))
                        {
                            logger.Warn("Failed to set talk speak mode.");
                            return false;
                        }

                        // The talk channel is only set when talking through a specific channel.
                        // The same flag also decides bTransfer below.
                        if (isByChannel)
                        {
                            // Configure talk channel.
                            talkChannelPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
                            Marshal.WriteInt32(talkChannelPtr, channel.Number);

                            if (!NetSDKCS.NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.TALK_TALK_CHANNEL, talkChannelPtr))
                            {
                                logger.Warn("Failed to set talk channel.");
                                return false;
                            }
                        }

                        // Configure talk transfer mode.
                        NET_TALK_TRANSFER_PARAM talkTransferMode = new NET_TALK_TRANSFER_PARAM
                        {
                            dwSize = (uint)Marshal.SizeOf(typeof(NET_TALK_TRANSFER_PARAM)),
                            bTransfer = isByChannel // Transfer to the channel if byChannel is true.
                        };

                        talkTransferModePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_TALK_TRANSFER_PARAM)));
                        Marshal.StructureToPtr(talkTransferMode, talkTransferModePtr, true);

                        if (!NetSDKCS.NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.TALK_TRANSFER_MODE, talkTransferModePtr))
                        {
                            logger.Warn("Failed to configure talk transfer mode.");
                            return false;
                        }

                        // Start the bidirectional audio session.
                        _audioCallback = new fAudioDataCallBack(AudioDataCallback);
                        // The callback delegate is kept in a field so it stays reachable while
                        // native code holds it; a collected delegate would be invoked after it is
                        // gone.
                        _currentTalkHandle = NetSDKCS.NETClient.StartTalk(loginId, _audioCallback, IntPtr.Zero);

                        if (_currentTalkHandle == IntPtr.Zero)
                        {
                            logger.Warn("Failed to start bidirectional audio session.");
                            return false;
                        }

                        // If recording fails to start, the talk session is closed and the handle
                        // cleared, so the session is never left half-open.
                        if (!NetSDKCS.NETClient.RecordStart(loginId))
                        {
                            NetSDKCS.NETClient.StopTalk(_currentTalkHandle);
                            _currentTalkHandle = IntPtr.Zero;

                            logger.Warn("Failed to start audio recording.");
                            return false;
                        }

                        return true;
                    }
                }
                finally
                {
                    // Free allocated memory.
                    if (talkEncodeTypePtr != IntPtr.Zero) Marshal.FreeHGlobal(talkEncodeTypePtr);
                    if (talkSpeakModePtr != IntPtr.Zero) Marshal.FreeHGlobal(talkSpeakModePtr);
                    if (talkTransferModePtr != IntPtr.Zero) Marshal.FreeHGlobal(talkTransferModePtr);
                    if (talkChannelPtr != IntPtr.Zero) Marshal.FreeHGlobal(talkChannelPtr);
                    if (ptrValue != IntPtr.Zero) Marshal.FreeHGlobal(ptrValue);
                }
            }

            return false;
        }
        /// <summary>
        /// Does nothing when no session is open. The device's login is only used to stop recording;
        /// talk is stopped even if the device has no login. If either stop fails it throws, and
        /// _currentTalkHandle stays set.
        /// </summary>
        public void StopBidirectionalAudio(Device device)
        {
            if (_currentTalkHandle != IntPtr.Zero)
            {
                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
                {
                    if (!NetSDKCS.NETClient.RecordStop(loginId))
                        throw HandleDeviceError(null);
                }


                if (!NetSDKCS.NETClient.StopTalk(_currentTalkHandle))
                    throw HandleDeviceError(null);
                _currentTalkHandle = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Turns the position and size into an integer rectangle by truncation, then applies it as
        /// display region 0 on the window. Example: x 10.7 and width 100.6 give left 10 and right
        /// 110. Unknown handles are ignored, and the display call's result is not checked.
        /// </summary>
        public void SetZoom(nint handle, double x, double y, double width, double height)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
            {
                NET_RECT rect = new NET_RECT();
                rect.nLeft = (int)x;
                rect.nTop = (int)y;
                rect.nRight = (int)(x + width);
                rect.nBottom = (int)(y + height);
                PlaySDKClass.SetDisplayRegion(playPort, 0, ref rect, (IntPtr)handle, true);
            }
        }
    }
}
