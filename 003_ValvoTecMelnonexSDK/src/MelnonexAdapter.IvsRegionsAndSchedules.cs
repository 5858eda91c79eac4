/*
 * Turns device configuration into the adapter's own models and supplies a few geometry and command
 * helpers used alongside it. The main path reads the channel's video-analysis rules from the
 * device into a large unmanaged buffer. It walks that buffer record by record, converting each
 * supported rule type into an IVSRegionProperties with its type, enabled flag, direction and
 * outline points. Separate helpers convert JSON tokens into schedules, bit rows and motion
 * regions. Another records where each named rule type sits in a JSON rule list. A point-in-polygon
 * test and a mapping from generic PTZ commands to fisheye electronic-PTZ commands round it out.
 */
using NetSDKCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Each direction command maps to a single fisheye axis: LeftUp maps to LEFT, RightUp to
        /// UP, LeftDown to DOWN and RightDown to RIGHT. Any other command value throws
        /// ArgumentOutOfRangeException, so new PtzCommand members need a case here.
        /// </summary>
        private FISHEYE_EPTZCMD PtzCommandToEptzCommand(PtzCommand ptzCommand)
        {
            switch (ptzCommand)
            {
                case PtzCommand.Left:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_LEFT;
                case PtzCommand.Right:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_RIGHT;
                case PtzCommand.Down:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_DOWN;
                case PtzCommand.Up:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_UP;
                case PtzCommand.LeftUp:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_LEFT;
                case PtzCommand.RightUp:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_UP;
                case PtzCommand.LeftDown:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_DOWN;
                case PtzCommand.RightDown:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_RIGHT;
                case PtzCommand.ZoomIn:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_ZOOM_IN;
                case PtzCommand.ZoomOut:
                    return FISHEYE_EPTZCMD.FISHEYEEPTZ_CMD_ZOOM_OUT;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ptzCommand), ptzCommand, null);
            }
        }


        /// <summary>
        /// Even-odd crossing test: it walks every edge from the previous vertex p1 to the current
        /// vertex p2 and flips the result once per edge whose line passes above the point. For the
        /// square (0,0),(10,0),(10,10),(0,10) and the point (5,5), only the top edge from (10,10)
        /// to (0,10) qualifies, so the result flips once to true.
        /// </summary>
        private bool IsInPolygon(PointF[] polygon, PointF pointToTest)
        {
            bool inside = false;
            // A polygon with fewer than three vertices has no area, so the result is false.
            if (polygon.Length < 3) return inside;

            // Starting from the last vertex closes the polygon, so the first iteration tests the
            // edge from the last point back to the first.
            PointF p1 = new PointF(polygon[polygon.Length - 1].X, polygon[polygon.Length - 1].Y);
            for (int i = 0; i < polygon.Length; i++)
            {
                PointF p2 = new PointF(polygon[i].X, polygon[i].Y);
                PointF left, right;
                // Ordering the endpoints by X gives the cross-product test below a fixed
                // orientation, whichever way the edge was drawn.
                if (p2.X > p1.X)
                {
                    left = p1;
                    right = p2;
                }
                else
                {
                    left = p2;
                    right = p1;
                }
                // The two comparisons are equal only when the point's X lies in the half-open
                // range between the endpoints. A point exactly on a shared vertex's X is therefore
                // counted for one of the two edges, not both. Vertical edges never pass this
                // check.
                if ((p2.X < pointToTest.X) == (pointToTest.X <= p1.X)  // Edge "straddles" the x-coordinate
                    && ((pointToTest.Y - (long)left.Y) * (right.X - left.X) < (right.Y - (long)left.Y) * (pointToTest.X - left.X))) // Determine if the ray crosses the edge
                {
                    inside = !inside;
                }
                p1 = p2;
            }

            return inside;
        }




        /// <summary>
        /// Returns an empty IVSRegionDrawingData when allocation fails, and also when the device
        /// call returns false. In both cases the caller sees no regions rather than an error.
        /// </summary>
        private IVSRegionDrawingData GetIVSRegionConfigurations(IntPtr loginID, int nChannel)
        {
            var ret = new IVSRegionDrawingData();

            // 1024 * 20 * 1024 is 20,971,520 bytes, the most rule data the device may write back.
            var pRulesInfo = new NET_CFG_ANALYSERULES_INFO()
            {
                nRuleLen = 1024 * 20 * 1024 // 20 mb buffer
            };

            try
            {
                // The buffer is unmanaged memory, so it is released explicitly with FreeHGlobal
                // after parsing.
                pRulesInfo.pRuleBuf = Marshal.AllocHGlobal(pRulesInfo.nRuleLen);
            }
            catch (Exception exception)
            {
                logger.Error("Error obtaining IVS region configurations", exception);
                return ret;
            }

            // The struct is boxed because GetNewDevConfig fills it through a ref object and needs
            // the concrete type to marshal it back.
            var outputStruct = (object)pRulesInfo;
            if (NetSDKClass.GetNewDevConfig(loginID, nChannel, "VideoAnalyseRule", ref outputStruct,
                typeof(NET_CFG_ANALYSERULES_INFO), 5000))
            {
                pRulesInfo = (NET_CFG_ANALYSERULES_INFO)outputStruct;
                // A separate cursor is advanced through the buffer so the original pointer stays
                // intact for FreeHGlobal.
                var tempPRuleBuf = pRulesInfo.pRuleBuf;

                // The buffer is a run of records: a NET_CFG_RULE_INFO header, then a rule-specific
                // struct of nRuleSize bytes. Each pass reads one header and then the struct right
                // after it.
                for (int i = 0; i <= pRulesInfo.nRuleCount - 1; i++)
                {
                    NET_CFG_RULE_INFO cfgRuleInfo =
                        (NET_CFG_RULE_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_RULE_INFO));

                    // After this step the cursor points at the rule-specific struct that the
                    // header describes.
                    tempPRuleBuf = IntPtr.Add(tempPRuleBuf, Marshal.SizeOf(typeof(NET_CFG_RULE_INFO)));

                    switch (cfgRuleInfo.dwRuleType)
                    {
                        case (uint)IVSType.CorssLine:
                            var crossLineRegion = (NET_CFG_CROSSLINE_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_CROSSLINE_INFO));

                            var crossLineProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.CrossLineDetection,
                                Enabled = crossLineRegion.bRuleEnable == 1,
                            };

                            // Direction codes 0, 1 and 2 become Left, Right and Both. Any other
                            // code leaves Direction at the default of IVSRegionProperties.
                            if (crossLineRegion.nDirection == 0)
                            {
                                crossLineProperties.Direction = ArrowDirectionType.Left;
                            }
                            else if (crossLineRegion.nDirection == 1)
                            {
                                crossLineProperties.Direction = ArrowDirectionType.Right;
                            }
                            else if (crossLineRegion.nDirection == 2)
                            {
                                crossLineProperties.Direction = ArrowDirectionType.Both;
                            }

                            // Only the first nDetectLinePoint entries of the fixed-size point
                            // array are valid, so the loop stops there.
                            for (int j = 0; j < crossLineRegion.nDetectLinePoint; j++)
                            {
                                crossLineProperties.Points.Add(new Point(crossLineRegion.stuDetectLine[j].nX, crossLineRegion.stuDetectLine[j].nY));
                            }
                            ret.Regions.Add(crossLineProperties);
                            break;
                        case (uint)IVSType.CrossRegion:
                            var crossRegion = (NET_CFG_CROSSREGION_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_CROSSREGION_INFO));
                            var crossRegionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.CrossRegionDetection,
                                Enabled = crossRegion.bRuleEnable == 1,
                            };

                            if (crossRegion.nDirection == 0)
                            {
                                crossRegionProperties.Direction = ArrowDirectionType.Left;
                            }
                            else if (crossRegion.nDirection == 1)
                            {
                                crossRegionProperties.Direction = ArrowDirectionType.Right;
                            }
                            else if (crossRegion.nDirection == 2)
                            {
                                crossRegionProperties.Direction = ArrowDirectionType.Both;
                            }

                            // The region outline uses the same three direction codes as the
                            // cross-line rule. Its point count is nDetectRegionPoint.
                            for (int j = 0; j < crossRegion.nDetectRegionPoint; j++)
                            {
                                crossRegionProperties.Points.Add(new Point(crossRegion.stuDetectRegion[j].nX, crossRegion.stuDetectRegion[j].nY));
                            }

                            ret.Regions.Add(crossRegionProperties);
                            break;
                        case (uint)IVSType.Left:
                            var leftRegion = (NET_CFG_LEFT_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_LEFT_INFO));
                            var leftRegionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.LeftDetection,
                                Enabled = leftRegion.bRuleEnable == 1,
                            };

                            var leftPoints = new List<Point>();

                            // For this rule and the ones below, only the outline and the enabled
                            // flag are carried over, with no direction.
                            for (int j = 0; j < leftRegion.nDetectRegionPoint; j++)
                            {
                                leftRegionProperties.Points.Add(new Point(leftRegion.stuDetectRegion[j].nX, leftRegion.stuDetectRegion[j].nY));
                            }
                            ret.Regions.Add(leftRegionProperties);
                            break;
                        case (uint)IVSType.TakenAway:
                            var takenAwayRegion = (NET_CFG_TAKENAWAYDETECTION_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_TAKENAWAYDETECTION_INFO));
                            var takenAwayRegionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.TakenAwayDetection,
                                Enabled = takenAwayRegion.bRuleEnable == 1,
                            };

                            var takenAwayPoints = new List<Point>();

                            for (int j = 0; j < takenAwayRegion.nDetectRegionPoint; j++)
                            {
                                takenAwayRegionProperties.Points.Add(new Point(takenAwayRegion.stuDetectRegion[j].nX, takenAwayRegion.stuDetectRegion[j].nY));
                            }
                            ret.Regions.Add(takenAwayRegionProperties);
                            break;
                        case (uint)IVSType.Facedetect:
                            var faceDetectRegion = (NET_CFG_FACEDETECT_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_FACEDETECT_INFO));
                            var faceDetectRegionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.FaceRecognition,
                                Enabled = faceDetectRegion.bRuleEnable == 1,
                            };
                            var faceDetLeftPoints = new List<Point>();

                            for (int j = 0; j < faceDetectRegion.nDetectRegionPoint; j++)
                            {
                                faceDetectRegionProperties.Points.Add(new Point(faceDetectRegion.stuDetectRegion[j].nX, faceDetectRegion.stuDetectRegion[j].nY));
                            }
                            ret.Regions.Add(faceDetectRegionProperties);
                            break;
                        // Both Detection and Motion rules are reported as VideoMotion regions
                        // built from NET_CFG_MOVE_INFO.
                        case (uint)IVSType.Detection:
                        case (uint)IVSType.Motion:
                            var moveRegionInfo = (NET_CFG_MOVE_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_MOVE_INFO));
                            var moveRegionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.VideoMotion,
                                Enabled = moveRegionInfo.bRuleEnable == 1,
                            };

                            var detLeftPoints = new List<Point>();

                            for (int j = 0; j < moveRegionInfo.nDetectRegionPoint; j++)
                            {
                                moveRegionProperties.Points.Add(new Point(moveRegionInfo.stuDetectRegion[j].nX, moveRegionInfo.stuDetectRegion[j].nY));
                            }
                            ret.Regions.Add(moveRegionProperties);
                            
                            break;
                        // This branch reads the audio rule and builds its properties, but adds
                        // nothing to ret.Regions.
                        case (uint)IVSType.AudioAnomaly:
                            var anomalyAudioDetectionInfo = (NET_CFG_IVS_AUDIO_ABNORMALDETECTION_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_IVS_AUDIO_ABNORMALDETECTION_INFO));
                            var anomalyAudioDetectionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.AudioMutationDetection,
                                Enabled = anomalyAudioDetectionInfo.bRuleEnable == 1,
                            };
                            break;
                        case (uint)IVSType.Abnormal:
                            var anomalyDetectionInfo = (NET_CFG_VIDEOABNORMALDETECTION_INFO)Marshal.PtrToStructure(tempPRuleBuf, typeof(NET_CFG_VIDEOABNORMALDETECTION_INFO));
                            var anomalyDetectionProperties = new IVSRegionProperties()
                            {
                                Type = AlarmType.SceneChange,
                                Enabled = anomalyDetectionInfo.bRuleEnable == 1,
                            };

                            var anomalyDetectionPoints = new List<Point>();

                            for (int j = 0; j < anomalyDetectionInfo.nDetectRegionPoint; j++)
                            {
                                anomalyDetectionProperties.Points.Add(new Point(anomalyDetectionInfo.stuDetectRegion[j].nX, anomalyDetectionInfo.stuDetectRegion[j].nY));
                            }
                            ret.Regions.Add(anomalyDetectionProperties);
                            break;
                        // Unknown rule types are skipped. The nRuleSize step below still moves
                        // past their data, so later rules stay aligned.
                        default:
                            break;
                    }

                    // The cursor moves past the rule-specific struct only when another record
                    // follows.
                    if (i + 1 < pRulesInfo.nRuleCount)
                    {
                        tempPRuleBuf = IntPtr.Add(tempPRuleBuf, cfgRuleInfo.nRuleSize);
                    }

                }
            }

            // Runs whether or not GetNewDevConfig succeeded, freeing the buffer allocated above.
            Marshal.FreeHGlobal(pRulesInfo.pRuleBuf);

            return ret;
        }

        /// <summary>
        /// The token must be a JArray, since a cast from any other token type throws
        /// InvalidCastException. The integer i is cast straight to System.DayOfWeek, so 0 means
        /// Sunday and 6 means Saturday.
        /// </summary>
        private Schedule ParseStartSchedule(JToken c, int i)
        {
            var start = (JArray)c;
            return ParseJsonToSchedule(start, (System.DayOfWeek)i);
        }

        /// <summary>
        /// Same conversion as ParseStartSchedule. i selects the day, with 0 meaning Sunday.
        /// </summary>
        private Schedule ParseEndSchedule(JToken c, int i)
        {
            var end = (JArray)c;
            return ParseJsonToSchedule(end, (System.DayOfWeek)i);
        }

        /// <summary>
        /// Same conversion as ParseStartSchedule, for the second end time in a day.
        /// </summary>
        private Schedule ParseSecondEndSchedule(JToken c, int i)
        {
            var end2 = (JArray)c;
            return ParseJsonToSchedule(end2, (System.DayOfWeek)i);
        }

        /// <summary>
        /// The token is read as a 64-bit integer before conversion, so values wider than int are
        /// kept.
        /// </summary>
        private BitArray TokenToBitArray(JToken l)
        {
            return IntToBitArray(l.Value<long>());
        }

        /// <summary>
        /// The JSON key "Sensitive" fills Sensitivity. Each number in the "Region" array becomes
        /// one BitArray row, in array order.
        /// </summary>
        private MotionRegion ParseMotionRegion(JToken reg)
        {
            return new MotionRegion
            {
                Id = reg["Id"].Value<int>(),
                Name = Encoding.UTF8.GetString(Encoding.Default.GetBytes(reg["Name"].Value<string>())),
                Region = reg["Region"].Children().Select(l => IntToBitArray(l.Value<long>())).ToArray(),
                Sensitivity = reg["Sensitive"].Value<int>(),
                Threshold = reg["Threshold"].Value<int>()
            };
        }

        /// <summary>
        /// Same conversion as ParseStartSchedule, for the second start time in a day.
        /// </summary>
        private Schedule ParseSecondStartSchedule(JToken c, int i)
        {
            var start2 = (JArray)c;
            return ParseJsonToSchedule(start2, (System.DayOfWeek)i);
        }

        /// <summary>
        /// Holds the positions of rule types in a JSON rule list, filled by calling RecordRuleIndex
        /// once for each element with its index.
        /// </summary>
        private sealed class RuleIndexFinder
        {
            public int facialIndex;
            public int abnormalIndex;
            public int crossRegionIndex;
            public int crossLineIndex;
            public int leftIndex;

            /// <summary>
            /// Each check runs on its own, so a later rule of the same type overwrites the earlier
            /// index. A type that never appears leaves its field at 0, the same value a match at
            /// index 0 would give.
            /// </summary>
            internal void RecordRuleIndex(JToken jToken, int index)
            {
                var obj = (JObject)jToken;

                // Face detection matches on either the Type or the Name field. The other types
                // match on Type only.
                if (obj["Type"].Value<string>() == "FaceDetection" || obj["Name"].Value<string>() == "FaceDetection")
                {
                    facialIndex = index;
                }
                if (obj["Type"].Value<string>() == "VideoAbnormalDetection")
                {
                    abnormalIndex = index;
                }
                if (obj["Type"].Value<string>() == "CrossRegionDetection")
                {
                    crossRegionIndex = index;
                }
                if (obj["Type"].Value<string>() == "CrossLineDetection")
                {
                    crossLineIndex = index;
                }
                if (obj["Type"].Value<string>() == "LeftDetection")
                {
                    leftIndex = index;
                }
            }
        }

        private sealed partial class EncoderPropertiesContext
        {
            /// <summary>
            /// Groups the encoder properties with the maxH264 value so both can be passed around
            /// together.
            /// </summary>
            public AudioVideoEncoderProperties encoderProperties;

            /// <summary>
            /// A plain int field, so it reads 0 until something assigns it.
            /// </summary>
            public int maxH264;
        }
    }
}
