/*
 * Handles the per-frame and per-event work of the camera adapter: it feeds live stream buffers to
 * play ports, reacts to fisheye probe and fisheye parameter callbacks, relays talk audio, and
 * paints overlays onto each decoded frame. Colour settings reach the player through
 * windowHandlePlayPortMap, which maps a window handle to its play port, while the callbacks share
 * port-keyed maps of drawing data and one-shot start callbacks. DrawCallback runs after each
 * decoded frame and calls the drawing helpers in a fixed order, so later overlays paint over
 * earlier ones. The drawing helpers turn stored coordinates into pixels of the visible clip area,
 * either through view-box ratios or through the 0 to 8091 range used for IVS shapes. GetImageSize
 * and the downsampling helpers turn device resolution codes into pixel sizes and restore
 * half-width or half-height sizes to full size.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using NetSDKCS;
using ValvoTec.Model.Devices;
using ValvoTec.Model;
using ValvoTec.Core;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Enums;
using ValvoTec.Model.Alarms;
using Autofac;
using Newtonsoft.Json.Linq;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Copies the four colour components into the player's colour struct and applies them to
        /// the play port bound to the window handle. A handle with no registered port is only
        /// logged, and the method then returns normally. A failed PlayControl call throws the
        /// exception built by HandleDeviceError.
        /// </summary>
        public void SetVideoEffect(IntPtr handle, VisualEffect visualEffect)
        {
            COLOR_STRUCT structColor = new COLOR_STRUCT();
            structColor.pBrightness = visualEffect.Brightness;
            structColor.pContrast = visualEffect.Contrast;
            structColor.pHue = visualEffect.Hue;
            structColor.pSaturation = visualEffect.Saturation;
            if (windowHandlePlayPortMap.TryGetValue(handle, out int playportId))
            {
                if (!PlaySDKClass.PlayControl(PLAY_COMMAND.SetColor, playportId, 0, ref structColor))
                {
                    throw HandleDeviceError(null);
                }
                // Returning here keeps the error log below for the unregistered case only.
                return;
            }
            logger.Error("No play handle registered for handle {0}.", handle);
        }

        /// <summary>
        /// Reads the current colour settings back from the player for the window's play port. When
        /// the handle has no port, it logs and returns 64 for all four components, the same values
        /// ResetVideoEffect writes, so callers still get a complete VisualEffect.
        /// </summary>
        public VisualEffect GetVideoEffect(IntPtr handle)
        {
            COLOR_STRUCT structColor = new COLOR_STRUCT();

            if (windowHandlePlayPortMap.TryGetValue(handle, out int playportId))
            {
                if (!PlaySDKClass.PlayControl(PLAY_COMMAND.GetColor, playportId, 0, ref structColor))
                {
                    throw HandleDeviceError(null);
                }
            }
            else
            {
                //Default value
                logger.Error("No play handle registered for handle {0}", handle);
                structColor.pBrightness = 64;
                structColor.pContrast = 64;
                structColor.pHue = 64;
                structColor.pSaturation = 64;
            }
            return new VisualEffect(structColor.pBrightness, structColor.pContrast, structColor.pHue, structColor.pSaturation);
        }

        /// <summary>
        /// Writes 64 to brightness, contrast, hue and saturation through SetVideoEffect, so it
        /// behaves the same way for unregistered handles and failed player calls.
        /// </summary>
        public void ResetVideoEffect(IntPtr handle)
        {
            SetVideoEffect(handle, new VisualEffect(64, 64, 64, 64));
        }

        /// <summary>
        /// Stream data callback for live playback; data types other than 0 are ignored. For each
        /// play port attached to the real-play handle it first fires that port's one-shot
        /// video-start callback, then feeds the buffer to the port. Afterwards it fires and
        /// discards any callbacks waiting on the real-play handle itself.
        /// </summary>
        private void RealDataCallback(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, IntPtr ptr)
        {
            if (dwDataType == 0) //callback of frame data
            {
                // The upgradeable read lock lets the loop read the port map and later take the
                // write lock to remove a fired start callback without releasing the read lock
                // first. Only one thread can hold upgradeable mode at a time, so concurrent
                // invocations of this callback run one after another here.
                playMultiLock.EnterUpgradeableReadLock();
                try
                {
                    // The port list is copied before iterating, so changes to the stored list
                    // during the loop cannot break the enumeration.
                    if (realHandlePlayPortMap.TryGetValue(lRealHandle, out List<int> playPortList))
                    {
                        //Send async
                        foreach (int playPortId in new List<int>(playPortList))
                        {
                            // A start callback fires at most once per port. It is started as a
                            // separate task so the handler does not delay frame input, and it is
                            // removed under the write lock right after, so the next frame finds no
                            // entry.
                            if (_playPortVideoStartCallbackMap.TryGetValue(playPortId, out Action callback))
                            {
                                Task.Factory.StartNew(callback);
                                playMultiLock.EnterWriteLock();
                                try
                                {
                                    _playPortVideoStartCallbackMap.Remove(playPortId);
                                }
                                finally
                                {
                                    playMultiLock.ExitWriteLock();
                                }
                            }
                            // Feeding retries while the player rejects the buffer. Each failure
                            // sleeps 2 ms, and the break triggers once count has reached 51. A
                            // buffer therefore gets at most 52 attempts and about 102 ms of
                            // waiting before it is dropped for that port.
                            int count = 0;
                            while (!PlaySDKClass.PlayControl(PLAY_COMMAND.InputData, playPortId, pBuffer, dwBufSize))
                            {
                                if (count > 50)
                                {
                                    break;
                                }
                                Thread.Sleep(2);
                                count++;
                            }
                        }
                    }
                    // TryRemove takes the list out atomically, so each list of waiting callbacks
                    // is started once, on the first frame processed after it was stored.
                    if (_realPlayVideoStartCallbacksMap.TryRemove(lRealHandle, out List<Action> callbacks))
                    {
                        foreach (var callback in callbacks)
                        {
                            Task.Factory.StartNew(callback);
                        }
                    }
                }
                finally
                {
                    playMultiLock.ExitUpgradeableReadLock();
                }
            }
        }

        /// <summary>
        /// Handles the one-shot result for a port being checked for fisheye geometry. The
        /// registered probe callback is removed first. If a channel is pending for the port, the
        /// channel is marked, the player callback is unregistered, and a stored continuation task
        /// is run synchronously on this callback thread.
        /// </summary>
        private void FishEyeProbeCallBack(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY,
            uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData)
        {
            if (portHandleProbeFisheyeCallback.TryRemove(nPort, out var cbFishEyeInfoFun))
            {
                if (portHandleProbeFisheyeChannel.TryRemove(nPort, out var channel))
                {
                    // A report with radius 0 and centre (0, 0) marks the channel as not fisheye.
                    // Any non-zero value, such as radius 512, marks it as fisheye.
                    channel.IsFisheye = (wRadius != 0 || wCircleX != 0 || wCircleY != 0);
                    // Passing null unregisters the probe, so the player stops reporting for this
                    // port. On failure, the result of HandleDeviceError is not thrown here.
                    if (!PlaySDKClass.PLAY_SetFishEyeInfoCallBack(nPort, null, 0))
                    {
                        HandleDeviceError(channel.Device);
                    }
                    if (portHandleProbeFisheyeContinuationTask.TryRemove(nPort, out var taskToContinue))
                    {
                        // The continuation is removed before it runs, so it runs only once. It
                        // must not have been started yet, or RunSynchronously throws.
                        taskToContinue.RunSynchronously();
                    }
                }
            }
            else
            {
                // Without a registered probe callback, the port's pending channel entry is
                // discarded, so a report arriving after the probe finished leaves no channel entry
                // behind.
                portHandleProbeFisheyeChannel.TryRemove(nPort, out var removedChannel);
            }
        }

        /// <summary>
        /// Handles fisheye parameter reports for ports in fisheye playback. When all three geometry
        /// values are positive, it stores the circle centre, the radius and the reported stream
        /// size for the port. Then, only on the first report for the port, it pushes the stored
        /// parameters to the player with FISHEYE_SETPARAM.
        /// </summary>
        private void FishEyeInfoCallback(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY,
            uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData)
        {
            if (portHandleFisheyeParams.TryGetValue(nPort, out var fisheyeParam))
            {
                // A report with any zero among the centre and radius keeps the previously stored
                // geometry and size. For example, centre (1024, 1024) with radius 0 changes
                // nothing.
                if (wCircleX > 0 && wCircleY > 0 && wRadius > 0)
                {
                    fisheyeParam.originX = wCircleX;
                    fisheyeParam.originY = wCircleY;
                    fisheyeParam.radius = wRadius;
                    // We compare only the size because if we are playing a Downsampled stream we are assigned that size.
                    if (fisheyeParam.mainStreamSize.w != widthRatio
                        || fisheyeParam.mainStreamSize.h != heightRatio)
                    {
                        fisheyeParam.mainStreamSize.w = (int)widthRatio;
                        fisheyeParam.mainStreamSize.h = (int)heightRatio;
                    }
                    // The modified copy is written back into the map, so DrawCallback and later
                    // reports read the updated centre, radius and size.
                    portHandleFisheyeParams[nPort] = fisheyeParam;
                }
                // The first-call marker makes the SETPARAM push happen once per port. The push
                // runs even when this report's geometry was rejected, in which case the stored
                // values are sent unchanged. The marker's value supplies the device for error
                // handling, and the marker is removed whether or not the push succeeded.
                if (portHandleFisheyeParamsFirstCall.ContainsKey(nPort))
                {
                    if (!PlaySDKClass.PLAY_OptFisheyeParams(nPort, FISHEYE_OPERATETYPE.FISHEYE_SETPARAM,
                            ref fisheyeParam))
                    {
                        HandleDeviceError(portHandleFisheyeParamsFirstCall[nPort].Device);
                    }

                    portHandleFisheyeParamsFirstCall.Remove(nPort);
                }
            }
        }

        /// <summary>
        /// Handles talk audio, but only for the active talk handle. With flag 0 the buffer goes to
        /// the device, and a send whose returned length differs from the buffer size is logged.
        /// With flag 1 the buffer goes to the local decoder. Any other flag is ignored.
        /// </summary>
        private void AudioDataCallback(System.IntPtr lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser)
        {
            if (_currentTalkHandle == lTalkHandle)
            {
                //Send
                if (byAudioFlag == 0)
                {
                    long lRealLen = NETClient.TalkSendData(lTalkHandle, pDataBuf, dwBufSize);
                    if (lRealLen != dwBufSize)
                    {
                        logger.Error("There was an error when sending audio to the device. Talk handle: {0}",
                            _currentTalkHandle);
                        return;
                    }
                }
                else if (1 == byAudioFlag)//receive
                {
                    // receive audio data callback, pass data here
                    NETClient.AudioDec(pDataBuf, dwBufSize);
                }
            }
        }

        /// <summary>
        /// Call for real time drawing, called when the SDK has decoded 1 frame of the data
        /// </summary>
        /// <param name="nPort"> Playback channel number</param>
        /// <param name="nReginNum"> Region number</param>
        /// <param name="hDc"> Onscreen HDC</param>
        /// <param name="nUser">user-defined data</param>
        private void DrawCallback(int nPort, int nReginNum, IntPtr hDc, int nUser)
        {
            // Without a device context nothing can be drawn for this frame.
            if (hDc == IntPtr.Zero)
                return;

            // The count checks skip the key lookup when a map is empty. Once this port has an
            // entry, DrawLine and DrawRectangle paint the entries of every port in their maps, not
            // only this one.
            if (playPortToDrawLineMap.Count > 0 && playPortToDrawLineMap.ContainsKey(nPort))
                DrawLine(hDc);

            if (playPortToDrawRectangleMap.Count > 0 && playPortToDrawRectangleMap.ContainsKey(nPort))
                DrawRectangle(hDc);

            // Text is drawn after lines and rectangles, so it appears on top of them.
            if (playPortToMessageInfoMap.ContainsKey(nPort))
                DrawText(hDc, playPortToMessageInfoMap[nPort]);


            // alreadyDone records that this port has fisheye drawing data. It suppresses the IVS
            // rules below, so a port never gets both in one frame, even when the fisheye
            // parameters are missing and nothing was painted.
            bool alreadyDone = false;
            if (playPortToFisheyeDataMap.Count > 0 && playPortToFisheyeDataMap.TryGetValue(nPort, out FisheyeDrawingData fisheyeData))
            {
                alreadyDone = true;
                if (portHandleFisheyeParams.TryGetValue(nPort, out FISHEYE_OPTPARAM optParam))
                {
                    DrawFisheyeRegion(hDc, optParam, fisheyeData);
                }
            }
            portHandleFisheyeChannels.TryGetValue(nPort, out var currentFisheyeChannel);
            // IVS shapes need a non-zero nUser, the IVS drawer setting enabled, no fisheye data
            // for the port, and rule data for this port.
            if (nUser != 0 && _systemSettings.IsIVSDrawerRuleEnabled && playPortToIVSRegionDataMap.Count > 0 && !alreadyDone && playPortToIVSRegionDataMap.TryGetValue(nPort, out IVSRegionDrawingData ivsData))
            {
                DrawIVSRegion(hDc, ivsData);
            }

            // The first frame drawn while the port is marked as playing successfully records the
            // port in playPortCompletedPlotMap; later frames find it already there and skip this.
            if (!playPortCompletedPlotMap.ContainsKey(nPort) && playPortIsPlayingMap.TryGetValue(nPort, out bool playbackSuccess) && playbackSuccess)
            {
                playPortCompletedPlotMap.TryAdd(nPort, true);
            }
        }

        /// <summary>
        /// Draws every stored line list in playPortToDrawLineMap, each line twice: a dark
        /// translucent shadow, then a green line on top. Coordinates are in view-box units and are
        /// divided by ratioW and ratioH to get pixels. For example, with _viewBoxWidth 1000 and a
        /// clip area 500 pixels wide, ratioW is 2 and x = 400 lands at pixel 200.
        /// </summary>
        private void DrawLine(IntPtr hDc)
        {
            Graphics g = Graphics.FromHdc(hDc);

            if (playPortToDrawLineMap != null)
            {
                Pen bluePen = new Pen(System.Drawing.Color.Green, 3);
                Pen blackPen = new Pen(System.Drawing.Color.FromArgb(127, 0, 32, 0), 3);

                float ratioW = ((float)_viewBoxWidth) / g.VisibleClipBounds.Width;
                float ratioH = ((float)_viewBoxHeight) / g.VisibleClipBounds.Height;

                // ToList takes a snapshot of the values, so the map can change while lines are
                // being drawn.
                foreach (var startLinePositions in playPortToDrawLineMap.Values.ToList())
                {
                    // Caps are set before each list and cleared after its first line, so only the
                    // first line of each list gets the round start and the arrow end; the rest are
                    // plain.
                    blackPen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                    blackPen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
                    foreach (LineProperties x in startLinePositions)
                    {
                        g.DrawLine(blackPen, (float)(x.StartPositionX / ratioW + 2), (float)(x.StartPositionY / ratioH + 2), (float)(x.EndPositionX / ratioW + 2), (float)(x.EndPositionY / ratioH + 2));
                        blackPen.EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                        blackPen.StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                    }
                    bluePen.EndCap = System.Drawing.Drawing2D.LineCap.ArrowAnchor;
                    bluePen.StartCap = System.Drawing.Drawing2D.LineCap.RoundAnchor;
                    // The green pass repeats the same lines without the 2-pixel offset, so the
                    // shadow shows just below and to the right of each line.
                    foreach (var secondLinePositions in startLinePositions)
                    {
                        g.DrawLine(bluePen, (float)(secondLinePositions.StartPositionX / ratioW), (float)(secondLinePositions.StartPositionY / ratioH), (float)(secondLinePositions.EndPositionX / ratioW), (float)(secondLinePositions.EndPositionY / ratioH));
                        bluePen.EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                        bluePen.StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor;
                    }
                }
            }
            g.Dispose();
        }

        /// <summary>
        /// Outlines every rectangle in playPortToDrawRectangleMap with a 10-pixel yellow pen.
        /// Position and size are scaled from view-box units to pixels with the same ratios as
        /// DrawLine.
        /// </summary>
        private void DrawRectangle(IntPtr hDc)
        {
            Graphics g = Graphics.FromHdc(hDc);

            if (playPortToDrawRectangleMap != null)
            {
                float ratioW = ((float)_viewBoxWidth) / g.VisibleClipBounds.Width;
                float ratioH = ((float)_viewBoxHeight) / g.VisibleClipBounds.Height;

                foreach (var rectangle in playPortToDrawRectangleMap.Values.ToList())
                {
                    g.DrawRectangle(new Pen(System.Drawing.Color.Yellow, 10), rectangle.StartPositionX / ratioW, rectangle.StartPositionY / ratioH, rectangle.Width / ratioW, rectangle.Height / ratioH);
                }
            }
            g.Dispose();
        }

        /// <summary>
        /// For each region index from 0 to NumberOfRegions - 1, draws the region's warp outline
        /// when enabled, then its rectangle border.
        /// </summary>
        private void DrawFisheyeRegion(IntPtr hDc, FISHEYE_OPTPARAM optParam, FisheyeDrawingData fisheyeData)
        {
            for (int region = 0; region < fisheyeData.DrawingProperties.NumberOfRegions; region++)
            {
                // A warp outline needs WarpIsDrawn and stored points for this region index. The
                // rectangle is drawn for each region either way.
                if (fisheyeData.DrawingProperties.WarpIsDrawn && fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.ContainsKey(region))
                {
                    DrawFisheyeRegionWarp(hDc, fisheyeData, region);

                }
                if (fisheyeData.DrawingProperties.NumberOfRegions > 0)
                {
                    DrawFisheyeRegionRectangle(hDc, fisheyeData.DrawingProperties, region);
                }
            }
        }

        /// <summary>
        /// Builds a 2-pixel pen whose colour comes from FisheyeWindowToColorMap for the region
        /// index, so a region's warp outline and its rectangle share one colour.
        /// </summary>
        private Pen GetFisheyeRegionPen(int winId)
        {
            Pen result = new Pen(FisheyeWindowToColorMap[winId], 2)
            {
                EndCap = System.Drawing.Drawing2D.LineCap.NoAnchor,
                StartCap = System.Drawing.Drawing2D.LineCap.NoAnchor
            };
            return result;
        }

        /// <summary>
        /// The view size is read from a temporary Graphics that is disposed before DrawPoints opens
        /// its own on the same device context. AdjustWarpPoints receives that size, and its points
        /// are drawn as given.
        /// </summary>
        private void DrawFisheyeRegionWarp(IntPtr hDc, FisheyeDrawingData fisheyeData, int regionNumber)
        {
            Graphics g = Graphics.FromHdc(hDc);
            float viewWidth = g.VisibleClipBounds.Width;
            float viewHeight = g.VisibleClipBounds.Height;
            List<PointF> points = AdjustWarpPoints(fisheyeData, regionNumber, viewWidth, viewHeight);

            Pen p = GetFisheyeRegionPen(regionNumber);
            g.Dispose();
            DrawPoints(hDc, points, p);
        }

        /// <summary>
        /// Draws an open polyline by joining each point to the one before it. The (-1, -1) starting
        /// value means no previous point yet, so the first point only becomes the previous one. A
        /// segment that jumps from one edge of the view to the opposite edge, such as from x =
        /// viewWidth to x = 0, is skipped, which leaves a gap instead of a line across the picture.
        /// </summary>
        private void DrawPoints(IntPtr hDc, List<PointF> points, Pen pen)
        {
            Graphics g = Graphics.FromHdc(hDc);
            float viewWidth = g.VisibleClipBounds.Width;
            float viewHeight = g.VisibleClipBounds.Height;

            PointF pFish = new PointF(-1, -1);

            foreach (PointF pReal in points)
            {
                if (pFish.X != -1 && pFish.Y != -1)
                {
                    if (!((pFish.X == viewWidth && pReal.X == 0) ||
                        (pReal.X == viewWidth && pFish.X == 0) ||
                        (pFish.Y == viewHeight && pReal.Y == 0) ||
                        (pReal.Y == viewHeight && pFish.Y == 0)))
                    {
                        g.DrawLine(pen, pFish.X, pFish.Y, pReal.X, pReal.Y);
                    }
                }
                pFish = new PointF(pReal.X, pReal.Y);
            }
            g.Dispose();
        }
        /// <summary>
        /// Outlines one region's cell in the layout: the offset ratios place its top-left corner,
        /// and the main or secondary shares give its size. For example, an 800 x 600 view with
        /// offsets (0.5, 0) and secondary shares of 0.5 and 0.5 gives a rectangle at (400.1, 0.1)
        /// measuring 398 x 298, which keeps the border inside the cell.
        /// </summary>
        private void DrawFisheyeRegionRectangle(IntPtr hDc, FisheyeDrawingProperties fisheyeProperties, int regionNumber)
        {
            Graphics g = Graphics.FromHdc(hDc);
            var pen = GetFisheyeRegionPen(regionNumber);
            float viewWidth = g.VisibleClipBounds.Width;
            float viewHeight = g.VisibleClipBounds.Height;
            var regionOffsets = fisheyeProperties.GetRegionOffsetRatio(regionNumber);
            double drawingXPoint = regionOffsets.Item1 * viewWidth;
            double drawingYPoint = regionOffsets.Item2 * viewHeight;
            double columnShare = viewWidth *
                                 (fisheyeProperties.MainRegion == regionNumber
                                     ? fisheyeProperties.MainColumnShare
                                     : fisheyeProperties.SecondaryColumnShare);
            double rowShare = viewHeight * (fisheyeProperties.MainRegion == regionNumber
                ? fisheyeProperties.MainRowShare
                : fisheyeProperties.SecondaryRowShare);
            g.DrawRectangle(pen, (float)(drawingXPoint + 0.1), (float)(drawingYPoint + 0.1), (float)(columnShare - 2), (float)(rowShare - 2));
            g.Dispose();
        }

        /// <summary>
        /// Draws each text item, with a filled background when one is set. A masking rectangle also
        /// gets a border and, when selected, eight 6-pixel handles. Item coordinates are divided by
        /// the ratio of the item's limit to the clip size. For example, LimitX 1920 on a
        /// 960-pixel-wide clip gives ratioW 2, so X = 100 maps to pixel 50.
        /// </summary>
        private void DrawText(IntPtr hDc, List<ITextRectangle> textList)
        {
            Graphics g = Graphics.FromHdc(hDc);
            foreach (ITextRectangle item in textList)
            {
                SizeF stringSize = g.MeasureString(item.Text, item.Font);
                float ratioW = (float)(item.LimitX / g.VisibleClipBounds.Width);
                float ratioH = (float)(item.LimitY / g.VisibleClipBounds.Height);

                // A zero ratio would make the divisions below infinite, so the method returns,
                // which also skips the remaining items in the list.
                if (ratioW == 0 || ratioH == 0) return;
                // Width and Height are raised to at least the measured text size and stored back
                // on the item, so the change persists into later frames.
                item.Width = item.Width > stringSize.Width ? item.Width : stringSize.Width;
                item.Height = item.Height > stringSize.Height ? item.Height : stringSize.Height;
                RectangleF rect = new System.Drawing.RectangleF((float)(item.X / ratioW), (float)(item.Y / ratioH), (float)item.Width / ratioW, (float)item.Height / ratioH);

                if (item.Background != null)
                {
                    g.FillRectangle(item.Background, (float)(item.X / ratioW), (float)(item.Y / ratioH), (float)item.Width / ratioW, (float)item.Height / ratioH);

                    if (item is MaskingRectangle)
                    {
                        MaskingRectangle maskingRectangle = (MaskingRectangle)item;
                        g.DrawRectangle(maskingRectangle.Border, (float)maskingRectangle.X / ratioW, (float)maskingRectangle.Y / ratioH, (float)maskingRectangle.Width / ratioW, (float)maskingRectangle.Height / ratioH);

                        if (maskingRectangle.IsSelected)
                        {
                            // Handle positions are computed in item units and then scaled, while
                            // the 6-pixel square size is applied in pixels. edge / 2 is integer
                            // division, giving 3.
                            int edge = 6;

                            double middleX = maskingRectangle.X + maskingRectangle.Width / 2 - edge / 2;
                            double farRightX = maskingRectangle.X + maskingRectangle.Width - edge - 1;

                            double middleY = maskingRectangle.Y + maskingRectangle.Height / 2 - edge / 2;
                            double bottomY = maskingRectangle.Y + maskingRectangle.Height - edge - 1;

                            //Top left
                            g.FillRectangle(maskingRectangle.Adorner, (float)(maskingRectangle.X / ratioW) + 1, (float)(maskingRectangle.Y / ratioH) + 1, edge, edge);
                            //Top Middle
                            g.FillRectangle(maskingRectangle.Adorner, (float)(middleX / ratioW), (float)(maskingRectangle.Y / ratioH) + 1, edge, edge);
                            //Top Right
                            g.FillRectangle(maskingRectangle.Adorner, (float)(farRightX / ratioW), (float)(maskingRectangle.Y / ratioH) + 1, edge, edge);

                            //Middle Left
                            g.FillRectangle(maskingRectangle.Adorner, (float)(maskingRectangle.X / ratioW) + 1, (float)(middleY / ratioH), edge, edge);
                            //Middle Right
                            g.FillRectangle(maskingRectangle.Adorner, (float)(farRightX / ratioW), (float)(middleY / ratioH), edge, edge);

                            //Bottom Left
                            g.FillRectangle(maskingRectangle.Adorner, (float)(maskingRectangle.X / ratioW) + 1, (float)(bottomY / ratioH), edge, edge);
                            //Bottom Middle
                            g.FillRectangle(maskingRectangle.Adorner, (float)(middleX / ratioW), (float)(bottomY / ratioH), edge, edge);
                            //Bottom Right
                            g.FillRectangle(maskingRectangle.Adorner, (float)(farRightX / ratioW), (float)(bottomY / ratioH), edge, edge);
                        }
                    }
                }

                // Text is centred horizontally in the item's scaled rectangle. Empty text is not
                // drawn, although its background and border already were.
                StringFormat sf = new System.Drawing.StringFormat();
                sf.Alignment = StringAlignment.Center;
                if (item.Text != "")
                {
                    g.DrawString(item.Text, item.Font, item.Foreground, rect, sf);
                }
            }
            g.Dispose();
        }

        /// <summary>
        /// Draws each enabled IVS rule in three steps: a polygon rule with at least three points is
        /// closed, a direction arrow is drawn when the rule has a direction, and the outline is
        /// scaled from the device range into the view. A null data object or region list draws
        /// nothing.
        /// </summary>
        private void DrawIVSRegion(IntPtr hDc, IVSRegionDrawingData ivsData)
        {
            if (ivsData == null || ivsData.Regions == null)
                return;
            foreach (IVSRegionProperties drawingRegion in ivsData.Regions.Where(r => r.Enabled))
            {
                Pen pen = new Pen(System.Drawing.Color.Blue, 3);
                List<PointF> points = drawingRegion.Points.Select(p => new PointF(p.X, p.Y)).ToList();
                // This short-lived Graphics only reads the visible size. It is disposed before
                // DrawArrow and DrawPoints open their own on the same context.
                Graphics g = Graphics.FromHdc(hDc);
                float viewWidth = g.VisibleClipBounds.Width;
                float viewHeight = g.VisibleClipBounds.Height;
                g.Dispose();

                // Cross-region rules and shapes with fewer than three points stay open. For the
                // rest, a triangle A, B, C becomes A, B, C, A, so DrawPoints draws the closing
                // edge.
                if (drawingRegion.Type != AlarmType.CrossRegionDetection && points.Count >= 3)
                {
                    PointF first = points.First();
                    PointF last = points.Last();

                    // if there isn't a line between first and last points draw it
                    if (first.X != last.X || first.Y != last.Y)
                    {
                        points.Add(new PointF(first.X, first.Y));
                    }
                }


                // The arrow receives the points still in device units, before scaling. Because the
                // list may already be closed, a triangle passes four points here.
                DrawArrow(hDc, pen, points, drawingRegion.Direction, drawingRegion.Type);

                // Melnonex's shape coordinates are normalized between 0-8091
                var newPoints = points.Select(f =>
                    {
                        // For example, with a view 800 pixels wide, x = 4045.5 maps to 400.
                        var x = f.X * viewWidth / 8091;
                        var y = f.Y * viewHeight / 8091;
                        return new PointF(x, y);
                    })
                    .ToArray();
                DrawPoints(hDc, newPoints.ToList(), pen);
            }
        }

        /// <summary>
        /// Draws a direction marker across the middle of one edge of the shape, perpendicular to
        /// that edge. It is made of two halves, each 500 device units long, that start at the
        /// edge's midpoint and are scaled into the view like the outline. Each half gets the big
        /// arrow cap when the direction calls for it and the plain pen otherwise. Calls are
        /// serialized on arrowLock.
        /// </summary>
        private void DrawArrow(IntPtr hDc, Pen pen, List<PointF> points, ArrowDirectionType direction, AlarmType alarmType)
        {
            lock (arrowLock)
            {
                if (direction != ArrowDirectionType.None && points.Count >= 2)
                {
                    Graphics g = Graphics.FromHdc(hDc);
                    int arrowLength = 500;
                    Pen pen2 = new Pen(pen.Color, pen.Width);
                    pen2.CustomEndCap = BigArrowCap;
                    float viewWidth = g.VisibleClipBounds.Width;
                    float viewHeight = g.VisibleClipBounds.Height;

                    // A shape with more than two points uses the edge from its second point to its
                    // third; a two-point line uses its only edge.
                    int startingPoint = points.Count > 2 ? 1 : 0;

                    PointF p1 = points[startingPoint];
                    PointF p2 = points[startingPoint + 1];

                    PointF centre = new PointF((p1.X + p2.X) / 2.0f, (p1.Y + p2.Y) / 2.0f);
                    // inclination is the slope perpendicular to the edge, -1 / slope. For a
                    // horizontal edge from (0, 0) to (100, 0) the slope is 0, so inclination
                    // becomes negative infinity, inclinationStepY is -1 and the x step is 0. The
                    // front end then lies 500 units below the midpoint and the back end 500 units
                    // above. For a vertical edge the slope is infinite, inclination is zero, and
                    // the halves run left and right.
                    double inclination = Math.Pow((p2.Y - p1.Y) / (p2.X - p1.X), -1) * -1;
                    // inclinationStepY is the y part of a unit step along the perpendicular. The
                    // infinite case is handled separately because the general formula would give
                    // infinity times zero, which is NaN.
                    double inclinationStepY = double.IsInfinity(inclination)
                        ? Math.Sign(inclination)
                        : inclination * Math.Sqrt(1 / (1 + Math.Pow(inclination, 2)));

                    float frontX = centre.X - (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(inclination, 2))));
                    float frontY = centre.Y - (float)(arrowLength * inclinationStepY);

                    float backX = centre.X + (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(inclination, 2))));
                    float backY = centre.Y + (float)(arrowLength * inclinationStepY);

                    PointF centreOffset = new PointF((float)(centre.X * viewWidth / 8091), (float)(centre.Y * viewHeight / 8091));
                    PointF frontOffset = new PointF((float)(frontX * viewWidth / 8091), (float)(frontY * viewHeight / 8091));

                    PointF centreOffset2 = new PointF((float)(centre.X * viewWidth / 8091), (float)(centre.Y * viewHeight / 8091));
                    PointF backOffset = new PointF((float)(backX * viewWidth / 8091), (float)(backY * viewHeight / 8091));

                    // Left selects the front half, Right the back half, and Both selects both
                    // halves.
                    bool frontBigArrow = direction == ArrowDirectionType.Left || direction == ArrowDirectionType.Both;
                    bool backBigArrow = direction == ArrowDirectionType.Right || direction == ArrowDirectionType.Both;

                    // The front and back ends depend only on the edge's slope, not on the order of
                    // p1 and p2. This swap makes the choice of half depend on whether the edge is
                    // stored running up or down the screen.
                    if (p1.Y > p2.Y)
                    {
                        (frontBigArrow, backBigArrow) = (backBigArrow, frontBigArrow);
                    }

                    // For LeftDetection, probe points 5 units to either side of the midpoint test
                    // which side lies inside the polygon, and the caps are swapped under the
                    // condition below. Setting arrowLength to 5 only affects these probes; the
                    // drawn ends were already computed with 500.
                    if (alarmType == AlarmType.LeftDetection)
                    {
                        arrowLength = 5;
                        PointF smallAheadPoint = new PointF(centre.X - (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(inclination, 2)))), centre.Y - (float)(arrowLength * inclinationStepY));
                        PointF smallBackPoint = new PointF(centre.X + (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(inclination, 2)))), centre.Y + (float)(arrowLength * inclinationStepY));
                        if ((frontBigArrow && !IsInPolygon(points.ToArray(), smallAheadPoint)) || (backBigArrow && IsInPolygon(points.ToArray(), smallBackPoint)))
                        {
                            (frontBigArrow, backBigArrow) = (backBigArrow, frontBigArrow);
                        }
                    }


                    if (frontBigArrow)
                    {
                        g.DrawLine(pen2, centreOffset.X, centreOffset.Y, frontOffset.X, frontOffset.Y);
                    }
                    else
                    {
                        g.DrawLine(pen, centreOffset.X, centreOffset.Y, frontOffset.X, frontOffset.Y);
                    }
                    if (backBigArrow)
                    {
                        g.DrawLine(pen2, centreOffset2.X, centreOffset2.Y, backOffset.X, backOffset.Y);
                    }
                    else
                    {
                        g.DrawLine(pen, centreOffset2.X, centreOffset2.Y, backOffset.X, backOffset.Y);
                    }
                    g.Dispose();
                }
            }
        }

        /// <summary>
        /// The Main stream maps to Realplay_0; every other stream type falls through to Realplay_1.
        /// </summary>
        private NetSDKCS.EM_RealPlayType ToRealType(ValvoTec.Model.Devices.StreamType streamType)
        {
            switch (streamType)
            {
                case ValvoTec.Model.Devices.StreamType.Main:
                    return EM_RealPlayType.Realplay_0;
                default:
                    return EM_RealPlayType.Realplay_1;
            }
        }

        /// <summary>
        /// Translates a device image-size code into pixel width and height. Video standard 0 uses
        /// the first table and any other value uses the second, which has different heights for
        /// codes 0 to 4 and 28. For example, code 3 gives 352 x 288 with standard 0 and 352 x 240
        /// otherwise. Code 30 and any code outside the tables are logged and return 0 x 0.
        /// </summary>
        private Tuple<int, int> GetImageSize(int videostandard, int imageSize)
        {
            int resolutionWidth = 0;
            int resolutionHeight = 0;
            if (videostandard == 0) //PAL制
            {
                switch (imageSize)
                {
                    case 0:
                        resolutionWidth = 704;
                        resolutionHeight = 576;
                        break;
                    case 1:
                        resolutionWidth = 352;
                        resolutionHeight = 576;
                        break;
                    case 2:
                        resolutionWidth = 704;
                        resolutionHeight = 288;
                        break;
                    case 3:
                        resolutionWidth = 352;
                        resolutionHeight = 288;
                        break;
                    case 4:
                        resolutionWidth = 176;
                        resolutionHeight = 144;
                        break;
                    case 5:
                        resolutionWidth = 640;
                        resolutionHeight = 480;
                        break;
                    case 6:
                        resolutionWidth = 320;
                        resolutionHeight = 240;
                        break;
                    case 7:
                        resolutionWidth = 480;
                        resolutionHeight = 480;
                        break;
                    case 8:
                        resolutionWidth = 160;
                        resolutionHeight = 128;
                        break;
                    case 9:
                        resolutionWidth = 800;
                        resolutionHeight = 592;
                        break;
                    case 10:
                        resolutionWidth = 1024;
                        resolutionHeight = 768;
                        break;
                    case 11:
                        resolutionWidth = 1280;
                        resolutionHeight = 800;
                        break;
                    case 12:
                        resolutionWidth = 1280;
                        resolutionHeight = 1024;
                        break;
                    case 13:
                        resolutionWidth = 1600;
                        resolutionHeight = 1024;
                        break;
                    case 14:
                        resolutionWidth = 1600;
                        resolutionHeight = 1200;
                        break;
                    case 15:
                        resolutionWidth = 1920;
                        resolutionHeight = 1200;
                        break;
                    case 16:
                        resolutionWidth = 240;
                        resolutionHeight = 192;
                        break;
                    case 17:
                        resolutionWidth = 1280;
                        resolutionHeight = 720;
                        break;
                    case 18:
                        resolutionWidth = 1920;
                        resolutionHeight = 1080;
                        break;
                    case 19:
                        resolutionWidth = 1280;
                        resolutionHeight = 960;
                        break;
                    case 20:
                        resolutionWidth = 1872;
                        resolutionHeight = 1408;
                        break;
                    case 21:
                        resolutionWidth = 3744;
                        resolutionHeight = 1408;
                        break;
                    case 22:
                        resolutionWidth = 2048;
                        resolutionHeight = 1536;
                        break;
                    case 23:
                        resolutionWidth = 2432;
                        resolutionHeight = 2050;
                        break;
                    case 24:
                        resolutionWidth = 1216;
                        resolutionHeight = 1024;
                        break;
                    case 25:
                        resolutionWidth = 1408;
                        resolutionHeight = 1024;
                        break;
                    case 26:
                        resolutionWidth = 3296;
                        resolutionHeight = 2472;
                        break;
                    case 27:
                        resolutionWidth = 2560;
                        resolutionHeight = 1920;
                        break;
                    case 28:
                        resolutionWidth = 960;
                        resolutionHeight = 576;
                        break;
                    case 29:
                        resolutionWidth = 960;
                        resolutionHeight = 720;
                        break;
                    case 31:
                        resolutionWidth = 960;
                        resolutionHeight = 1080;
                        break;
                    default:
                        logger.Error("Unrecognized resolution: {0}", imageSize);
                        break;
                }
            }
            else
            {
                switch (imageSize)
                {
                    case 0:
                        resolutionWidth = 704;
                        resolutionHeight = 480;
                        break;
                    case 1:
                        resolutionWidth = 352;
                        resolutionHeight = 480;
                        break;
                    case 2:
                        resolutionWidth = 704;
                        resolutionHeight = 240;
                        break;
                    case 3:
                        resolutionWidth = 352;
                        resolutionHeight = 240;
                        break;
                    case 4:
                        resolutionWidth = 176;
                        resolutionHeight = 120;
                        break;
                    case 5:
                        resolutionWidth = 640;
                        resolutionHeight = 480;
                        break;
                    case 6:
                        resolutionWidth = 320;
                        resolutionHeight = 240;
                        break;
                    case 7:
                        resolutionWidth = 480;
                        resolutionHeight = 480;
                        break;
                    case 8:
                        resolutionWidth = 160;
                        resolutionHeight = 128;
                        break;
                    case 9:
                        resolutionWidth = 800;
                        resolutionHeight = 592;
                        break;
                    case 10:
                        resolutionWidth = 1024;
                        resolutionHeight = 768;
                        break;
                    case 11:
                        resolutionWidth = 1280;
                        resolutionHeight = 800;
                        break;
                    case 12:
                        resolutionWidth = 1280;
                        resolutionHeight = 1024;
                        break;
                    case 13:
                        resolutionWidth = 1600;
                        resolutionHeight = 1024;
                        break;
                    case 14:
                        resolutionWidth = 1600;
                        resolutionHeight = 1200;
                        break;
                    case 15:
                        resolutionWidth = 1920;
                        resolutionHeight = 1200;
                        break;
                    case 16:
                        resolutionWidth = 240;
                        resolutionHeight = 192;
                        break;
                    case 17:
                        resolutionWidth = 1280;
                        resolutionHeight = 720;
                        break;
                    case 18:
                        resolutionWidth = 1920;
                        resolutionHeight = 1080;
                        break;
                    case 19:
                        resolutionWidth = 1280;
                        resolutionHeight = 960;
                        break;
                    case 20:
                        resolutionWidth = 1872;
                        resolutionHeight = 1408;
                        break;
                    case 21:
                        resolutionWidth = 3744;
                        resolutionHeight = 1408;
                        break;
                    case 22:
                        resolutionWidth = 2048;
                        resolutionHeight = 1536;
                        break;
                    case 23:
                        resolutionWidth = 2432;
                        resolutionHeight = 2050;
                        break;
                    case 24:
                        resolutionWidth = 1216;
                        resolutionHeight = 1024;
                        break;
                    case 25:
                        resolutionWidth = 1408;
                        resolutionHeight = 1024;
                        break;
                    case 26:
                        resolutionWidth = 3296;
                        resolutionHeight = 2472;
                        break;
                    case 27:
                        resolutionWidth = 2560;
                        resolutionHeight = 1920;
                        break;
                    case 28:
                        resolutionWidth = 960;
                        resolutionHeight = 480;
                        break;
                    case 29:
                        resolutionWidth = 960;
                        resolutionHeight = 720;
                        break;
                    case 31:
                        resolutionWidth = 960;
                        resolutionHeight = 1080;
                        break;
                    default:
                        logger.Error("Unrecognized resolution: {0}", imageSize);
                        break;
                }
            }
            return new Tuple<int, int>(resolutionWidth, resolutionHeight);
        }

        /// <summary>
        /// Restores full size for half-width or half-height sizes. 352 x 576, 352 x 480 and 960 x
        /// 1080 double in width, so 960 x 1080 becomes 1920 x 1080. 704 x 288 and 704 x 240 double
        /// in height, so 704 x 288 becomes 704 x 576. Other sizes, including the 0 x 0 returned for
        /// unknown codes, pass through unchanged.
        /// </summary>
        private Tuple<int, int> FixDownSampling(int width, int height)
        {
            if (HorizontalDownsample(width, height))
            {
                return new Tuple<int, int>(width * 2, height);
            }
            if (VerticalDownsample(width, height))
            {
                return new Tuple<int, int>(width, height * 2);
            }
            return new Tuple<int, int>(width, height);
        }

        /// <summary>
        /// Half-width sizes are 960 x 1080, checked through Is1080N, and width 352 with height 576
        /// or 480.
        /// </summary>
        private bool HorizontalDownsample(int width, int height)
        {
            if (Is1080N(width, height))
            {
                return true;
            }
            if (width == 352)
            {
                if (height == 576 || height == 480)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Half-height sizes are width 704 with height 288 or 240.
        /// </summary>
        private bool VerticalDownsample(int width, int height)
        {
            if (width == 704)
            {
                if (height == 288 || height == 240)
                {
                    return true;
                }
            }
            return false;
        }

        private bool Is1080N(int width, int height)
        {
            return width == 960 && height == 1080;
        }
    }
}
