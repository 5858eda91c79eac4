/*
 * Translates SDK status codes, record types and model-name prefixes into domain enums, and feeds
 * live stream buffers into player ports. It also handles talk-audio callbacks and reads or resets
 * a window's colour settings. Most of the code draws overlays with GDI+ onto the player's device
 * context: lines, rectangles, text and masking boxes, fisheye regions, and IVS polygons with
 * direction arrows. DrawCallback runs per frame for a play port and stores that port in a
 * thread-static field, which DrawLine and DrawRectangle then use to pick that port's entries from
 * the per-port maps. Shapes are stored in device coordinates and scaled to the visible clip size
 * of each context.
 */
namespace ValvoTec.MelnevelSDK;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System.Collections.Concurrent;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnonexSDK;
using static ValvoTec.Core.Utils.DictionaryUtils;
using Tuple = System.Tuple;
using Enum = System.Enum;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing.Text;
using System.ComponentModel.Design;
using System.Net.NetworkInformation;
using Pen = System.Drawing.Pen;
using Color = System.Drawing.Color;

public partial class MelnevelAdapter : ICameraSDK
{
    // Device status
    private static readonly Dictionary<int, DeviceConnectionStatus> ConnectionStatusMap =
    new()
    {
        { 1, DeviceConnectionStatus.Offline },
        { 2, DeviceConnectionStatus.Connected},
        { 3, DeviceConnectionStatus.WrongPassword},
        { 4, DeviceConnectionStatus.UserNotExist},
        { 5, DeviceConnectionStatus.LoggedError},
        { 6, DeviceConnectionStatus.Blocked},
        { 7, DeviceConnectionStatus.AlreadyLoggedIn},
        { 8, DeviceConnectionStatus.MaxUsersExceeded},
        { 9, DeviceConnectionStatus.AlreadyLoggedIn},
        { 10, DeviceConnectionStatus.AlreadyLoggedIn},
        { 11, DeviceConnectionStatus.Pending},
        { 12, DeviceConnectionStatus.Pending},
        { 13, DeviceConnectionStatus.Pending},
        { 18, DeviceConnectionStatus.OtherConnected }
    };
    // Serial Functionalities
    private static readonly Dictionary<string, FunctionType> SerialProtocolMap = new()
    {
        { "Adaptador", FunctionType.Adapter },
        { "Console", FunctionType.Console },
        { "Teclado", FunctionType.Keyboard },
        { "Teclado IP", FunctionType.KeyboardIP },
        { "Matriz PTZ", FunctionType.PTZMatrix }
    };

    /// <summary>
    /// Exact inverse of SerialProtocolMap, holding the same five pairs; a protocol added to one map
    /// needs the matching entry in the other, or a round trip between name and FunctionType fails
    /// for it.
    /// </summary>
    private static readonly Dictionary<FunctionType, string> ReverseSerialProtocolMap =
    new()
    {
        { FunctionType.Adapter, "Adaptador" },
        { FunctionType.Console, "Console" },
        { FunctionType.Keyboard, "Teclado" },
        { FunctionType.KeyboardIP, "Teclado IP" },
        { FunctionType.PTZMatrix, "Matriz PTZ" }
    };

    // Device types
    private static readonly Dictionary<string, DeviceType> ModelDeviceTypesDictionary = new()
    {
        { "VIP", DeviceType.IPC },
        { "IPC", DeviceType.IPC },
        { "VP", DeviceType.IPC },
        { "MHDX", DeviceType.DVR },
        { "HDCVI", DeviceType.DVR },
        { "HVD", DeviceType.DVR },
        { "HDV", DeviceType.DVR },
        { "VD", DeviceType.DVR },
        { "DVR", DeviceType.DVR },
        { "NVD", DeviceType.NVR },
        { "NVR", DeviceType.NVR },
        { "UNKNOWN", DeviceType.Unknown }
    };

    // Record File Types
    private static readonly Dictionary<int, RecordFileType> RecordFileTypeMap = new()
    {
        {0, RecordFileType.All},
        {1, RecordFileType.Manual},
        {2, RecordFileType.Alarm},
        {5, RecordFileType.Regular},
        {11, RecordFileType.Regular},
        {19, RecordFileType.Event},
    };

    // Fisheye window colors
    private static readonly Dictionary<int, System.Drawing.Color> FisheyeWindowToColorMap = new()
    {
        { 0, System.Drawing.Color.Red },
        { 1, System.Drawing.Color.Green },
        { 2, System.Drawing.Color.Blue },
        { 3, System.Drawing.Color.Yellow },
        { 4, System.Drawing.Color.Purple },
        { 5, System.Drawing.Color.Aqua },
        { 6, System.Drawing.Color.DarkOrange },
        { 7, System.Drawing.Color.DeepPink },
        { 8, System.Drawing.Color.DarkRed  },
        { 9, System.Drawing.Color.LightSeaGreen },
        { 10, System.Drawing.Color.Gold },
        { 11, System.Drawing.Color.Transparent }
    };

    // Utils
    private static NLog.Logger logger = LogManager.GetLogger("ValvoTec.Manufacturer2");
    //variable to limit the maximum number of concurrent streams based on OS bytes
    private static int MaxConcurrentStreams = Environment.Is64BitProcess == true ? 255 : 99;
    /// <summary>
    /// Memory limit in megabytes: Int32.MaxValue in a 64-bit process, which leaves it effectively
    /// unbounded, and 950 in a 32-bit one.
    /// </summary>
    private static long RAMLimit = Environment.Is64BitProcess == true ? Int32.MaxValue : 950; /*in MegaBytes*/
    // Play port whose draw callback is running on the current player thread.
    [ThreadStatic] private static long _drawCallbackPort;

    /// <summary>
    /// Looks up the play port bound to the window handle and reads its colour settings through the
    /// player SDK, using 0 as the region argument. A failed SDK call throws whatever
    /// HandleDeviceError builds. An unregistered handle is logged rather than thrown and yields
    /// 0x40 (64) for every field, the same values ResetVideoEffect applies.
    /// </summary>
    public VisualEffect GetVideoEffect(IntPtr handle)
    {
        long brightness = 0;
        long contrast = 0;
        long sharpness = 0;
        long gamma = 0;
        if (windowHandlePlayPortMap.TryGetValue(handle, out long PlayPort))
        {
            // The SDK returns the values in the order brightness, contrast, gamma, sharpness,
            // while VisualEffect takes sharpness before gamma; the named locals keep each value in
            // its proper slot.
            if (!PlaySDKClass.H264_PLAY_GetColor(PlayPort, 0, ref brightness, ref contrast, ref gamma, ref sharpness))
            {
                throw HandleDeviceError();
            }
        }
        else
        {
            logger.Error("No play handle registered for handle {0}", handle);
            brightness = 0x40;
            contrast = 0x40;
            sharpness = 0x40;
            gamma = 0x40;
        }
        return new VisualEffect((int)brightness, (int)contrast, (int)sharpness, (int)gamma);

    }

    public void ResetVideoEffect(IntPtr handle)
    {
        // 0x40 (64) per setting is the neutral value used here and as the fallback in
        // GetVideoEffect.
        SetVideoEffect(handle, new VisualEffect(0x40, 0x40, 0x40, 0x40));
    }
    
    #region Helper methods
    /// <summary>
    /// Live-stream callback from the network SDK; only data type 0 is handled and every call
    /// returns 0. For each play port tied to the real-play handle, it fires the port's one-shot
    /// start callback and then pushes the buffer into the player. The upgradeable read lock lets it
    /// read the maps and still take the write lock to remove a fired callback without first
    /// releasing its read.
    /// </summary>
    private int RealDataCallback(long lRealHandle, long dwDataType, IntPtr pBuffer, long dwBufSize, long dwUser)
    {
        if (dwDataType == 0)
        {
            playMultiLock.EnterUpgradeableReadLock();
            try
            {
                if (realHandlePlayPortMap.TryGetValue(lRealHandle, out var potPlayHandles))
                {
                    foreach (long ports in potPlayHandles)
                    {
                        if (_playPortVideoStartCallbackMap.TryGetValue(ports, out var cb))
                        {
                            // The callback runs on the thread pool so the stream thread is not
                            // blocked, and it is removed right away so later buffers for the same
                            // port do not start it again.
                            Task.Factory.StartNew(cb);
                            playMultiLock.EnterWriteLock();
                            try
                            {
                                _playPortVideoStartCallbackMap.Remove(ports);
                            }
                            finally
                            {
                                playMultiLock.ExitWriteLock();
                            }
                        }
                        // InputData is called before the counter is tested, so a port that keeps
                        // refusing data gets up to 52 attempts with 51 sleeps of 2 ms, about 102
                        // ms, and then this buffer is dropped for that port.
                        for (int i = 0; !PlaySDKClass.H264_PLAY_InputData(ports, pBuffer, (int)dwBufSize) && i <= 50; i++)
                        {
                            Thread.Sleep(2);
                        }
                    }
                }

                // Start callbacks keyed by the real-play handle fire once, on the first type-0
                // buffer, even when no play port is mapped; TryRemove makes sure only one callback
                // invocation takes them.
                if (_realPlayVideoStartCallbacksMap.TryRemove(lRealHandle, out var cbs))
                {
                    foreach (var cb in cbs) Task.Factory.StartNew(cb);
                }
            }
            finally
            {
                playMultiLock.ExitUpgradeableReadLock();
            }
        }
        return 0;
    }

    private void FishEyeInfoCallback(int nPort, byte byCorrectMode, ushort wRadius, ushort wCircleX, ushort wCircleY, uint widthRatio, uint heightRatio, byte gain, byte denoiseLevel, byte installStyle, int pUserData)
    {
    }

    private void AudioDataCallback(long lTalkHandle, IntPtr pDataBuf, long dwBufSize, byte byAudioFlag, long dwUser)
    {

        // Audio for any talk handle other than the current one is ignored. Flag 0 buffers are
        // forwarded to the device; flag 1 triggers the local voice start call.
        if (_currentTalkHandle == lTalkHandle)
        {
            if (byAudioFlag == 0)
            {
                if (NetSDKClass.H264_DVR_VoiceComSendData(lTalkHandle, pDataBuf, dwBufSize))
                {
                    logger.Error("There was an error when sending audio to the device. Talk handle: {0}", _currentTalkHandle);
                }

            }
            else if (byAudioFlag == 1)
            {
                NetSDKClass.H264_DVR_StartLocalVoiceCom(lTalkHandle);
            }
        }
    }

    /// <summary>
    /// Player draw hook, called per frame for a port. The port is stored first because DrawLine and
    /// DrawRectangle filter their maps by _drawCallbackPort rather than by a parameter. The field
    /// is thread-static, so those two methods must run on this same callback thread. Lines are
    /// painted first, then rectangles, then text, so text ends up on top.
    /// </summary>
    private void DrawCallback(long nPort, IntPtr hDc, long nUser)
    {
        _drawCallbackPort = nPort;
        if (playPortToDrawLineMap.Count > 0 && playPortToDrawLineMap.ContainsKey(nPort))
        {
            DrawLine(hDc);
        }
        if (playPortToDrawRectangleMap.Count > 0 && playPortToDrawRectangleMap.ContainsKey(nPort))
        {
            DrawRectangle(hDc);
        }
        if (playPortToMessageInfoMap.ContainsKey(nPort))
        {
            DrawText(hDc, playPortToMessageInfoMap[nPort]);
        }
    }

    /// <summary>
    /// Each line is painted twice: a half-transparent dark pen offset by 2 px as a shadow, then the
    /// green pen at the true position. Positions are divided by viewBox/clip; for example, a view
    /// box 8192 wide shown in a 1024 px clip gives scaleX 8, so X 4096 maps to 512 px.
    /// </summary>
    private void DrawLine(IntPtr hDc)
    {
        Graphics graphics = Graphics.FromHdc(hDc);
        if (playPortToDrawLineMap != null)
        {
            Pen redPen = new Pen(Color.Green, 3);
            Pen blackPen = new Pen(Color.FromArgb(127, 0, 32, 0), 3);
            //the conversion between UI values and those from SDK are given by the window proportions.
            float scaleX = (float)_viewBoxWidth / graphics.VisibleClipBounds.Width;
            float scaleY = (float)_viewBoxHeight / graphics.VisibleClipBounds.Height;
            // The map is keyed by port, so this filter yields at most one list, the lines for the
            // port now being drawn.
            foreach (List<LineProperties> lineList in playPortToDrawLineMap.Where(p => p.Key == _drawCallbackPort).Select(p => p.Value).ToList())
            {
                // Caps are set before each list and reset to none after the first segment, so only
                // the first line of a list gets the round start and arrow end; the rest are plain.
                blackPen.EndCap = LineCap.ArrowAnchor;
                blackPen.StartCap = LineCap.RoundAnchor;
                foreach (LineProperties pair in lineList)
                {
                    graphics.DrawLine(blackPen, pair.StartPositionX / scaleX + 2, pair.StartPositionY / scaleY + 2, pair.EndPositionX / scaleX + 2, pair.EndPositionY / scaleY + 2);
                    blackPen.EndCap = LineCap.NoAnchor;
                    blackPen.StartCap = LineCap.NoAnchor;
                }
                redPen.EndCap = LineCap.ArrowAnchor;
                redPen.StartCap = LineCap.RoundAnchor;
                foreach (LineProperties pair in lineList)
                {
                    graphics.DrawLine(redPen, pair.StartPositionX / scaleX, pair.StartPositionY / scaleY, pair.EndPositionX / scaleX, pair.EndPositionY / scaleY);

                    redPen.EndCap = LineCap.NoAnchor;
                    redPen.StartCap = LineCap.NoAnchor;
                }
            }
        }
        graphics.Dispose();
    }

    /// <summary>
    /// Paints each rectangle stored for the current port with a 10 px yellow pen. Only the start
    /// position is converted through the view-box scale; Width and Height are passed to
    /// DrawRectangle as they are.
    /// </summary>
    private void DrawRectangle(IntPtr hDc)
    {
        Graphics graphics = Graphics.FromHdc(hDc);

        if (playPortToDrawRectangleMap != null)
        {
            float scaleX = (float)_viewBoxWidth / graphics.VisibleClipBounds.Width;
            float scaleY = (float)_viewBoxHeight / graphics.VisibleClipBounds.Height;
            foreach (RectangleProperties pair in playPortToDrawRectangleMap.Where(p => p.Key == _drawCallbackPort).Select(p => p.Value).ToList())
            {
                graphics.DrawRectangle(new Pen(Color.Yellow, 10), pair.StartPositionX / scaleX, pair.StartPositionY / scaleY, (float)pair.Width, (float)pair.Height);
            }
        }
        graphics.Dispose();
    }

    /// <summary>
    /// For each region index below NumberOfRegions, a warp outline is drawn only when warp drawing
    /// is on and points exist for that index, and the region's rectangle is drawn in every case. A
    /// region with no entry in WarpPoints still gets its rectangle.
    /// </summary>
    private void DrawFisheyeRegion(IntPtr hDc, FISHEYE_OPTPARAM optParam, FisheyeDrawingData fisheyeData)
    {
        for (int regionNumber = 0; regionNumber < fisheyeData.DrawingProperties.NumberOfRegions; regionNumber++)
        {
            if (fisheyeData.DrawingProperties.WarpIsDrawn &&
                fisheyeData.WarpPoints != null && fisheyeData.WarpPoints.ContainsKey(regionNumber))
                //Draw warp line
                DrawFisheyeRegionWarp(hDc, fisheyeData, regionNumber);

            if (fisheyeData.DrawingProperties.NumberOfRegions > 0)
                //Draw rectangle
                DrawFisheyeRegionRectangle(hDc, fisheyeData.DrawingProperties, regionNumber);
        }
    }

    /// <summary>
    /// Colour comes from FisheyeWindowToColorMap by region index, which holds entries only for 0 to
    /// 11. Any other index makes the dictionary indexer throw KeyNotFoundException, and index 11
    /// draws with Transparent.
    /// </summary>
    private Pen GetFisheyeRegionPen(int winId) => new(FisheyeWindowToColorMap[winId], 2)
    {
        EndCap = LineCap.NoAnchor,
        StartCap = LineCap.NoAnchor
    };

    /// <summary>
    /// The Graphics here only supplies the clip size that AdjustWarpPoints scales to. It is
    /// disposed before DrawPoints opens its own Graphics on the same context.
    /// </summary>
    private void DrawFisheyeRegionWarp(IntPtr hDc, FisheyeDrawingData fisheyeData, int regionNumber)
    {
        Graphics destinyGraphics = Graphics.FromHdc(hDc);

        var adjustedPoints = AdjustWarpPoints(
            fisheyeData,
            regionNumber,
            destinyGraphics.VisibleClipBounds.Width,
            destinyGraphics.VisibleClipBounds.Height);

        Pen pen = GetFisheyeRegionPen(regionNumber);
        destinyGraphics.Dispose();
        DrawPoints(hDc, adjustedPoints, pen);
    }

    /// <summary>
    /// Joins consecutive points into a polyline; (-1,-1) marks that no previous point exists yet. A
    /// segment is skipped when it jumps from one window edge to the opposite edge, such as from X =
    /// width to X = 0 or from Y = 0 to Y = height. For example, in an 800 px wide window, (800,100)
    /// followed by (0,120) is not joined.
    /// </summary>
    private void DrawPoints(IntPtr hDc, List<PointF> points, Pen pen)
    {
        Graphics graphics = Graphics.FromHdc(hDc);
        var last = new PointF(-1, -1);

        foreach (PointF current in points)
        {
            if (last.X != -1 && last.Y != -1)
            {
                if (last.X != graphics.VisibleClipBounds.Width || current.X != 0)
                {
                    if (current.X != graphics.VisibleClipBounds.Width || last.X != 0)
                    {
                        if (last.Y != graphics.VisibleClipBounds.Height || current.Y != 0)
                        {
                            if (current.Y != graphics.VisibleClipBounds.Height || last.Y != 0 )
                            {
                                graphics.DrawLine(pen, last.X, last.Y, current.X, current.Y);

                            }
                        }
                    }
                }
            }

            last = new PointF(current.X, current.Y);
        }
        graphics.Dispose();
    }
    
    /// <summary>
    /// Places the region's rectangle at its offset ratio times the window size, sized by the main
    /// or secondary share. The +0.1 offset and -2 size keep the pen inside the cell. For example, a
    /// 1000x600 window with ratio (0.5, 0) and secondary shares of 0.5 gives a rectangle at (500.1,
    /// 0.1) sized 498x298.
    /// </summary>
    private void DrawFisheyeRegionRectangle(IntPtr hDc, FisheyeDrawingProperties fisheyeProperties, int regionNumber)
    {
        Graphics graphics = Graphics.FromHdc(hDc);
        var pen = GetFisheyeRegionPen(regionNumber);
        float wndWidth = graphics.VisibleClipBounds.Width;
        float wndHeight = graphics.VisibleClipBounds.Height;

        Tuple<double, double> region = fisheyeProperties.GetRegionOffsetRatio(regionNumber);
        double offsetX = region.Item1 * wndWidth;
        double offsetY = region.Item2 * wndHeight;

        double regionWidth = wndWidth *
                             (fisheyeProperties.MainRegion == regionNumber ?
                                 fisheyeProperties.MainColumnShare : fisheyeProperties.SecondaryColumnShare);
        double regionHeight = wndHeight *
                              (fisheyeProperties.MainRegion == regionNumber ?
                                  fisheyeProperties.MainRowShare : fisheyeProperties.SecondaryRowShare);

        graphics.DrawRectangle(pen, (float)(offsetX + 0.1), (float)(offsetY + 0.1), (float)(regionWidth - 2),
            (float)(regionHeight - 2));
        graphics.Dispose();
    }

    /// <summary>
    /// Each text rectangle is enlarged to at least its measured text size, and the new size is
    /// written back to the object, so the caller's instance keeps the larger size on later frames.
    /// Background, border and selection squares are drawn before the text so the text stays on top.
    /// </summary>
    private void DrawText(IntPtr hDc, List<ITextRectangle> textList)
    {
        Graphics graphics = Graphics.FromHdc(hDc);

        foreach (ITextRectangle textRectangle in textList)
        {
            SizeF textSize = graphics.MeasureString(textRectangle.Text, textRectangle.Font);
            textRectangle.Width = textRectangle.Width > textSize.Width ? textRectangle.Width : textSize.Width;
            textRectangle.Height = textRectangle.Height > textSize.Height ? textRectangle.Height : textSize.Height;
            RectangleF area = new RectangleF((float)textRectangle.X, (float)textRectangle.Y,
                (float)textRectangle.Width, (float)textRectangle.Height);
            if (textRectangle.Background != null)
            {
                graphics.FillRectangle(textRectangle.Background, (float)textRectangle.X, (float)textRectangle.Y, (float)textRectangle.Width, (float)textRectangle.Height);
                if (textRectangle is MaskingRectangle maskingRectangle)
                {
                    graphics.DrawRectangle(maskingRectangle.Border,
                        (float)maskingRectangle.X,
                        (float)maskingRectangle.Y,
                        (float)maskingRectangle.Width,
                        (float)maskingRectangle.Height);
                    if (maskingRectangle.IsSelected)
                    {
                        //Draw the corners of the rectangle to indicate selection
                        int cornerSize = 6;
                        // cornerSize/2 is integer division (3), so each 6 px square sits centred
                        // on an edge midpoint. For example, X = 100 and Width = 200 give middleX =
                        // 197 and farRight = 100 + 200 - 6 - 1 = 293, which keeps the right
                        // squares 1 px inside the border.
                        double middleX = maskingRectangle.X + maskingRectangle.Width/2 - cornerSize/2;
                        double farRight = maskingRectangle.X + maskingRectangle.Width - cornerSize - 1;
                        double middleY = maskingRectangle.Y + maskingRectangle.Height/2 - cornerSize/2;
                        double farBottom = maskingRectangle.Y + maskingRectangle.Height - cornerSize - 1;


                        // Eight adorner squares follow: the four corners and the four edge
                        // midpoints, with the left and top ones inset by 1 px.
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)maskingRectangle.X + 1,
                            (float)maskingRectangle.Y + 1,
                            cornerSize,
                            cornerSize);
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)middleX,
                            (float)maskingRectangle.Y + 1,
                            cornerSize,
                            cornerSize);
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)farRight,
                            (float)maskingRectangle.Y + 1,
                            cornerSize,
                            cornerSize);

                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)maskingRectangle.X + 1,
                            (float)middleY,
                            cornerSize,
                            cornerSize);
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)farRight,
                            (float)middleY,
                            cornerSize,
                            cornerSize);

                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)maskingRectangle.X + 1,
                            (float)farBottom,
                            cornerSize,
                            cornerSize);
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)middleX,
                            (float)farBottom,
                            cornerSize,
                            cornerSize);
                        graphics.FillRectangle(maskingRectangle.Adorner, 
                            (float)farRight,
                            (float)farBottom,
                            cornerSize,
                            cornerSize);
                    }
                    
                }
            }
            
            // Only horizontal alignment is set, so text is centred across the area but starts at
            // its top edge; empty text is skipped, while its background and border are still
            // drawn.
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            if (textRectangle.Text != "")
            {
                graphics.DrawString(textRectangle.Text, textRectangle.Font,
                    textRectangle.Foreground, area, sf);
            }

        }
        graphics.Dispose();
    }

    // DrawIVSRegion method with alarm types and arrows
    private void DrawIVSRegion(IntPtr hDc, IVSRegionDrawingData ivsData)
    {
        // Missing data or a missing region list draws nothing; disabled regions are filtered out
        // below.
        if (ivsData == null || ivsData.Regions == null)
        {
            return;
        }

        foreach (IVSRegionProperties ivs in ivsData.Regions.Where(r => r.Enabled))
        {
            // A new 3 px blue pen and a fresh copy of the points are made per region, so closing
            // one polygon does not change the stored region points.
            Pen pen = new(Color.Blue, 3);
            List<System.Drawing.PointF> points =
                [.. ivs.Points.Select(p => new System.Drawing.PointF(p.X, p.Y))];
            // This Graphics is opened only to read the clip size for scaling and is disposed
            // before the drawing helpers open their own.
            Graphics graphics = Graphics.FromHdc(hDc);
            float wndWidth = graphics.VisibleClipBounds.Width;
            float wndHeight = graphics.VisibleClipBounds.Height;
            graphics.Dispose();
            /***************************NOTE*********************************
             * The value of 8091 was established as a constant because that
             * is the value the grid of areas on the camera display uses.
             * The video output seems to be 8192x8192, so this just needs
             * to be proportionally scaled to the size of the selected region
             * in the UI. If the values stop showing up in the correct place,
             * check the conversion from 8192 to 8091 to see if it has been
             * upscaled or downscaled, and if the value in question needs
             * a correction.
             **************************END NOTE*******************************/

            if (ivs.Type != AlarmType.CrossRegionDetection && points.Count >= 3)
            {
                System.Drawing.PointF first = points.First();
                System.Drawing.PointF last = points.Last();
                if (first.X != last.X || first.Y != last.Y)
                {
                    points.Add(new System.Drawing.PointF(first.X, first.Y));
                }
            }
            // DrawArrow receives unscaled device points because it does its own scaling and
            // polygon test in that coordinate space.
            DrawArrow(hDc, pen, points, ivs.Direction, ivs.Type);

            // Scaling example: in an 800 px wide window, device X 4045.5 maps to 4045.5 * 800 /
            // 8091 = 400 px.
            System.Drawing.PointF[] adjustedPoints = [.. points.Select(f =>
            {
                float x = f.X * wndWidth / 8091;
                float y = f.Y * wndHeight / 8091;
                return new System.Drawing.PointF(x, y);
            })];

            // Draw line using scaled points
            DrawPoints(hDc, [.. adjustedPoints], pen);
        }
    }

    /// <summary>
    /// Draws two perpendicular ticks from the midpoint of a chosen segment, one on each side. Ticks
    /// named by the direction get the arrow cap, and the others are drawn plain. The segment is
    /// points[Count/2] to the next point when there are more than 2 points, and the first segment
    /// otherwise. Fewer than 2 points or no direction draws nothing.
    /// </summary>
    private void DrawArrow(IntPtr hDc, Pen pen, List<PointF> points, ArrowDirectionType direction, AlarmType alarmType)
    {
        if (direction == ArrowDirectionType.None || points.Count < 2)
        {
            return;
        }

        Graphics graphics = Graphics.FromHdc(hDc);
        // Tick length is in device units (8091 grid) and is scaled to the window together with the
        // points below.
        int arrowLength = 500;
        Pen arrowPen = new Pen(pen.Color, pen.Width);
        arrowPen.CustomEndCap = BigArrowCap;
        float wndWidth = graphics.VisibleClipBounds.Width;
        float wndHeight = graphics.VisibleClipBounds.Height;

        int middle = points.Count > 2 ? points.Count / 2 : 0;
        PointF midSegStart = points[middle];
        PointF midSegEnd = points[middle + 1];
        PointF midSegMiddle = new PointF((midSegStart.X + midSegEnd.X) / 2f, (midSegStart.Y + midSegEnd.Y) / 2f);

        // Negative reciprocal of the segment's slope, giving the perpendicular slope. A horizontal
        // segment gives -Infinity and a vertical one gives 0.
        double midSegSlope = Math.Pow(((midSegEnd.Y - midSegStart.Y) / (midSegEnd.X - midSegStart.X)), -1) * -1;
        // Y component of the unit perpendicular; an infinite slope gives a purely vertical offset.
        double unitY = double.IsInfinity(midSegSlope) ? Math.Sign(midSegSlope) : midSegSlope * Math.Sqrt(1 / (1 + Math.Pow(midSegSlope, 2)));

        // The x component is 1/sqrt(1+m²) times the length. Example: segment
        // (1000,1000)-(3000,1000) has midpoint (2000,1000), an infinite perpendicular slope, x
        // offset 0 and unitY -1. Tick 1 therefore ends at (2000,1500) and tick 2 at (2000,500).
        float arrowStart1X = midSegMiddle.X - (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(midSegSlope, 2))));
        float arrowStart1Y = midSegMiddle.Y - (float)(unitY * arrowLength);
        float arrowStart2X = midSegMiddle.X + (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(midSegSlope, 2))));
        float arrowStart2Y = midSegMiddle.Y + (float)(unitY * arrowLength);

        PointF arrowStart1 = new PointF(midSegMiddle.X * wndWidth / 8091, midSegMiddle.Y * wndHeight / 8091);
        PointF arrowEnd1 = new PointF(arrowStart1X * wndWidth / 8091, arrowStart1Y * wndHeight / 8091);
        PointF arrowStart2 = new PointF(midSegMiddle.X * wndWidth / 8091, midSegMiddle.Y * wndHeight / 8091);
        PointF arrowEnd2 = new PointF(arrowStart2X * wndWidth / 8091, arrowStart2Y * wndHeight / 8091);

        // Left selects the tick on the minus side of the perpendicular and Right the plus side;
        // Both selects both.
        bool drawArrow1 = direction == ArrowDirectionType.Left || direction == ArrowDirectionType.Both;
        bool drawArrow2 = direction == ArrowDirectionType.Right || direction == ArrowDirectionType.Both;

        // For loitering, reverse arrows if midpoint is in polygon
        if (alarmType == AlarmType.LeftDetection)
        {
            // Probes 5 units out on each side and swaps the two flags when the chosen side's probe
            // does not match the expected inside or outside. The polygon and probes are both
            // unscaled device coordinates.
            arrowLength = 5;
            PointF arrow1End = new PointF(
                midSegMiddle.X-(float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(midSegSlope, 2)))),
                midSegMiddle.Y-(float)(unitY * arrowLength));
            PointF arrow2End = new PointF(
                midSegMiddle.X + (float)(arrowLength * Math.Sqrt(1 / (1 + Math.Pow(midSegSlope, 2)))),
                midSegMiddle.Y + (float)(unitY * arrowLength));

            if ((drawArrow1 && !IsInPolygon([.. points], arrow1End)) || (drawArrow2 && IsInPolygon([.. points], arrow2End)))
            {
                (drawArrow1, drawArrow2) = (drawArrow2, drawArrow1);
            }
        }

        // Draw the arrows
        if (drawArrow1)
            graphics.DrawLine(arrowPen, arrowStart1.X, arrowStart1.Y, arrowEnd1.X, arrowEnd1.Y);
        else
            graphics.DrawLine(pen, arrowStart1.X, arrowStart1.Y, arrowEnd1.X, arrowEnd1.Y);

        if (drawArrow2)
            graphics.DrawLine(arrowPen, arrowStart2.X, arrowStart2.Y, arrowEnd2.X, arrowEnd2.Y);
        else
            graphics.DrawLine(pen, arrowStart2.X, arrowStart2.Y, arrowEnd2.X, arrowEnd2.Y);

        graphics.Dispose();
    }

    /// <summary>
    /// Main maps to NET_RType_Realplay; every other stream type maps to NET_RType_Main_Realplay2.
    /// </summary>
    private NET_RealPlayType ToRealType(StreamType streamType)
    {
        if (streamType == StreamType.Main)
        {
            return NET_RealPlayType.NET_RType_Realplay;
        }

        return NET_RealPlayType.NET_RType_Main_Realplay2;
    }

    private static Tuple<int, int> GetImageSize(int videostandard, int imageSize)
    {
        // Unused
        int width = 0;
        int height = 0;
        return new Tuple<int, int>(width, height);
    }


    /// <summary>
    /// Restores full size for resolutions reported at half width or half height. 960x1080 and
    /// 352x576 or 352x480 get double width, and 704x288 or 704x240 get double height; for example,
    /// 352x480 becomes 704x480. Any other size is returned unchanged.
    /// </summary>
    private static Tuple<int, int> FixDownSampling(int width, int height)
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

    private static bool HorizontalDownsample(int width, int height)
    {
        if (Is1080N(width, height))
        {
            return true;
        }

        if (width == 352 && (height == 576 || height == 480))
        {
            return true;
        }

        return false;
    }

    private static bool VerticalDownsample(int width, int height)
    {
        if (width == 704 && (height == 288 || height == 240))
        {
            return true;
        }
        return false;
    }

    private static bool Is1080N(int width, int height)
    {
        return width == 960 && height == 1080;
    }


    /// <summary>
    /// Even-odd ray test: each edge, walked from the last vertex to the first and onward, flips the
    /// result when the test point's X lies in the edge's half-open X span and the point is below
    /// the edge line. p1 is always the left endpoint, so the cross-product sign is consistent.
    /// Fewer than three vertices give false.
    /// </summary>
    private static bool IsInPolygon(PointF[] polygon, PointF pointToTest)
    {
        if (polygon.Length < 3)
        {
            return false;
        }

        var oldPoint = new PointF(polygon[polygon.Length - 1].X, polygon[polygon.Length - 1].Y);
        var inside = false;
        for (var i = 0; i < polygon.Length; i++)
        {
            var newPoint1 = new PointF(polygon[i].X, polygon[i].Y);
            PointF p1, p2;
            if (newPoint1.X > oldPoint.X)
            {
                p1 = oldPoint;
                p2 = newPoint1;
            }
            else
            {
                p1 = newPoint1;
                p2 = oldPoint;
            }

            // The (long) casts drop the fractional part of p1.Y in the comparison, so sub-unit
            // differences near an edge can change the result.
            if (newPoint1.X < pointToTest.X == (pointToTest.X <= oldPoint.X) && (pointToTest.Y - (long)p1.Y) * (p2.X - p1.X) < (p2.Y - (long)p1.Y) * (pointToTest.X - p1.X))
            {
                inside = !inside;
            }

            oldPoint = newPoint1;
        }
        return inside;
    }

    private IVSRegionDrawingData GetIVSRegionConfigurations(long loginID, int nChannel)
    {
        return new IVSRegionDrawingData();
    }
    #endregion
}
