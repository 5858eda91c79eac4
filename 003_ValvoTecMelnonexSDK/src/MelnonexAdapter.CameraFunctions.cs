/*
 * Reads and writes per-channel motion and audio detection settings as JSON configuration tables,
 * and asks the device for snapshots. Each setter fetches the current table with
 * ConfigManagerGetConfig, whose data sits under params.table, and builds a new JObject from
 * IvsSettings. For keys that IvsSettings does not hold, it copies values from the fetched table.
 * It then writes the result back under the same config name with ConfigManagerSetConfig. The audio
 * getter maps a fetched table onto an IvsSettings and reports failure through IsValid instead of
 * throwing. SnapPicture uses the adapter's deviceSDKIdMap and _snapCallbackMap, and connects the
 * device first when it has no SDK login id yet.
 */
using Microsoft.Win32;
using NetSDKCS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using NLog.LayoutRenderers;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
#pragma warning disable CS4014
namespace ValvoTec.MelnonexSDK
{
    partial class MelnonexAdapter
    {
        /// <summary>
        /// Returns true only when the final ConfigManagerSetConfig call succeeds. It returns false
        /// when the fetched table has no usable EventHandler, or when any step throws, since the
        /// catch logs the error and falls through.
        /// </summary>
        public bool SetMotionDetectionSettings(Channel channel, IvsSettings settings)
        {
            try
            {


                // The current MotionDetect table is fetched first. Many EventHandler fields below
                // are copied from it unchanged, so the write does not reset options that
                // IvsSettings does not model.
                JObject confManagerResult = ConfigManagerGetConfig(channel,
                    "MotionDetect");



                // All three checks are needed before MotionDetectEventHandler is indexed below. A
                // missing EventHandler makes the indexer return a C# null, while a JSON null gives
                // a token of type Null; the code rejects both.
                if (!IsValidResultAndTable(confManagerResult) ||
                confManagerResult["params"]["table"]["EventHandler"] == null ||
                    confManagerResult["params"]["table"]["EventHandler"].Type == JTokenType.Null)
                    return false;

                JToken MotionDetectEventHandler = confManagerResult["params"]["table"]["EventHandler"];

                // The same MotionDetectionTourList also feeds TourChannels further down, so both
                // tour fields written to the device carry the same channel list.
                JObject MotionMonitorTourGlobal = new JObject
                {
                    { "Enable", settings.IsMotionDetectionTourEnabled },
                    { "Channels", new JArray(settings.MotionDetectionTourList) }
                };



                JToken MotionMonitorTourNew = null;


                // When the device already has a MonitorTour array, the code replaces the first
                // entry that has a Channels or Enable key with the new object. If no entry has
                // either key, the new object is appended. For example,
                // [{"Enable":false,"Channels":[1]}] becomes one new entry, while [{}] becomes [{},
                // new]. If MonitorTour is missing or is not an array, a single object is written
                // instead.
                if (MotionDetectEventHandler["MonitorTour"] != null &&
                    MotionDetectEventHandler["MonitorTour"].Type == JTokenType.Array)
                {
                    var tourArray = MotionDetectEventHandler["MonitorTour"] as JArray;
                    bool exists = false;
                    if (tourArray != null)
                    {
                        for (int i = 0; i < tourArray.Count; i++)
                        {
                            var item = tourArray[i];
                            if (item != null && (item["Channels"] != null || item["Enable"] != null))
                            {
                                // This edits the fetched array in place. The array is then reused
                                // as the value written under MonitorTour, so the other entries of
                                // the device keep their content.
                                tourArray[i] = MotionMonitorTourGlobal;
                                exists = true;
                                break; // update first, then stop
                            }
                        }

                        if (!exists)
                            tourArray.Add(MotionMonitorTourGlobal);

                        MotionMonitorTourNew = tourArray;
                    }
                    else
                    {
                        MotionMonitorTourNew = MotionMonitorTourGlobal; // fallback if not array
                    }
                }
                else
                {
                    MotionMonitorTourNew = MotionMonitorTourGlobal; // object or missing
                }

                // Despite its name, this object is the whole MotionDetect table: Enable,
                // DetectVersion and Level at the top, with EventHandler nested inside. Fields
                // backed by IvsSettings take the new values; the rest are copied from the fetched
                // EventHandler. Top-level keys of the fetched table that are not named here are
                // not carried over, except the region keys added just below.
                JObject eventHandlerNew = new JObject
                {{
                    "Enable",
                    settings.IsMotionDetectionEnabled
                },
                    { "DetectVersion", "V3.0" },
                    {
                        "EventHandler",
                        new JObject
                        {
                            { "AlarmOut", MotionDetectEventHandler["AlarmOut"] },
                            { "AlarmOutChannels", new JArray(settings.MotionDetectionAlarmList) },
                            {
                                "AlarmOutEnable",
                                settings.IsMotionDetectionAlarmEnabled
                            },
                            { "AlarmOutLatch", settings.MotionDetectionAlarmDelay },
                            {
                                "BeepEnable",
                                settings.IsMotionDetectionBuzzerEnabled
                            },
                            { "Dejitter", settings.MotionDetectionAntiDither },
                            { "ExAlarmOut", MotionDetectEventHandler["ExAlarmOut"] },
                            { "ExAlarmOutChannels", MotionDetectEventHandler["ExAlarmOutChannels"] },
                            {
                                "ExAlarmOutEnable",
                                MotionDetectEventHandler["ExAlarmOutEnable"]
                            },
                            { "FlashEnable", MotionDetectEventHandler["FlashEnable"] },
                            { "FlashLatch", MotionDetectEventHandler["FlashLatch"] },
                            { "LogEnable", MotionDetectEventHandler["LogEnable"] },
                            { "MMSEnable", MotionDetectEventHandler["MMSEnable"] },
                            {
                                "MailEnable",
                                settings.IsMotionDetectionSendEmailEnabled
                            },
                            { "Matrix", MotionDetectEventHandler["Matrix"] },
                            { "MatrixChannels", MotionDetectEventHandler["MatrixChannels"] },
                            { "MatrixEnable", MotionDetectEventHandler["MatrixEnable"] },
                            {
                                "MessageEnable",
                                settings.IsMotionDetectionAlarmUploadEnabled
                            },
                            {
                                "MonitorTour",
                                MotionMonitorTourNew
                            },
                            {
                                "PtzLink", PtzLinkListToJArray(settings.MotionDetectionPtzControls, false)
                            },
                            {
                                "PtzLinkEnable",
                                settings.IsMotionDetectionPtzEnabled
                            },
                            { "Record", MotionDetectEventHandler["Record"] },
                            {
                                "RecordChannels",
                                new JArray(settings.MotionDetectionRecordingChannelList)
                            },
                            {
                                "RecordEnable",
                                settings.IsMotionDetectionChannelRecordingEnabled
                            },
                            {
                                "RecordLatch",
                                settings.MotionDetectionRecordingDelay
                            },
                            { "Snapshot", MotionDetectEventHandler["Snapshot"] },
                            {
                                "SnapshotChannels",
                                new JArray(settings.MotionDetectionSnapshotList)
                            },
                            {
                                "SnapshotEnable",
                                settings.IsMotionDetectionSnapshotEnabled
                            },
                            { "SnapshotPeriod", MotionDetectEventHandler["SnapshotPeriod"] },
                            { "SnapshotTimes", MotionDetectEventHandler["SnapshotTimes"] },
                            {
                                "TimeSection",
                                JArray.FromObject(settings.MotionDetectionPeriodList
                                    .OrderBy(s => s.DayOfWeek)
                                    .Select(ParseScheduleToJson).ToArray())
                            },
                            {
                                "TipEnable",
                                settings.IsMotionDetectionShowMessageEnabled
                            },
                            { "Tour", MotionDetectEventHandler["Tour"] },
                            { "TourChannels", JArray.FromObject(settings.MotionDetectionTourList) },
                            { "TourEnable", MotionDetectEventHandler["TourEnable"] },
                            { "VoiceEnable", MotionDetectEventHandler["VoiceEnable"] },
                            {
                                "pirMotionEnable",
                                MotionDetectEventHandler["pirMotionEnable"]
                            }
                        }
                    },
                    { "Level", settings.MotionDetectionSensitivity }
                };
                // Two region layouts are supported, chosen by whether the fetched table already
                // contains MotionDetectWindow. If it does, a list of windows is written, one per
                // entry in settings.MotionRegion. If it does not, a single Region grid is written
                // together with Col and Row.
                if (confManagerResult["params"]["table"]["MotionDetectWindow"] != null)
                {
                    var motionDetectWindows = new JArray();
                    foreach (var region in settings.MotionRegion)
                    {
                        // For each window, every BitArray row of region.Region becomes one integer
                        // through BitArrayToInt. The Window value is computed by region.Window
                        // from the shared row and column counts in settings.
                        var motionDetectWindow = new JObject
                        {
                            { "Id", region.Id },
                            { "Name", Encoding.Default.GetString(Encoding.UTF8.GetBytes(region.Name)) },
                            { "Region", JArray.FromObject(region.Region.Select(BitArrayToInt).ToList()) },
                            { "Sensitive", region.Sensitivity },
                            { "Threshold", region.Threshold },
                            {
                                "Window",
                                new JArray(region.Window(settings.MotionRegionRows, settings.MotionRegionColumns))
                            }
                        };
                        motionDetectWindows.Add(motionDetectWindow);
                    }
                    // In the window layout, PtzManualEnable and pirMotionEnable are set on the
                    // table itself, not inside EventHandler. The nested EventHandler keeps the
                    // pirMotionEnable value copied from the device.
                    eventHandlerNew["MotionDetectWindow"] = motionDetectWindows;
                    eventHandlerNew["PtzManualEnable"] = true;
                    eventHandlerNew["pirMotionEnable"] = false;
                }
                else
                {
                    // Only the first region is used in this layout. If MotionRegion is empty, the
                    // indexer throws, the catch below logs it, and the method returns false.
                    var motionRegion = settings.MotionRegion[0].Region.Select(BitArrayToInt).ToList();
                    eventHandlerNew.Add("Region", JArray.FromObject(motionRegion));
                    eventHandlerNew.Add("Col", settings.MotionRegionColumns);
                    eventHandlerNew.Add("Row", settings.MotionRegionRows);
                }

                return ConfigManagerSetConfig(channel, "MotionDetect",
                    eventHandlerNew);
            }
            catch (Exception ex)
            {
                // The logger gets both the channel and the attempted settings. After logging, the
                // method returns false at the end.
                logger.HandleDeviceSettingsException(ex, channel, settings);
            }

            return false;
        }

        /// <summary>
        /// Returns only whether SnapPictureEx accepted the request. The image itself arrives later,
        /// through the SDK callback, and is passed to SnapRevCallback together with callBack. A
        /// connection failure, a missing SDK id or an exception all leave the result false.
        /// </summary>
        public bool SnapPicture(Device device, Channel channel, QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack)
        {
            var snap = false;

            // The lambda ignores every SDK argument except the buffer pointer and length. It
            // captures callBack, so each snapshot request can deliver its bitmap to a different
            // consumer.
            fSnapRevCallBack cbSnapRevCallBack = (lLoginID, pBuf, RevLen, EncodeType, CmdSerial, dwUser) =>
            {
                SnapRevCallback(pBuf, RevLen, callBack);
            };


            // The delegate is stored before any SDK call, keyed by channel Id, and stays in the
            // map after the method returns. A later snapshot on the same channel replaces the
            // earlier delegate.
            _snapCallbackMap[(int)channel.Id] = cbSnapRevCallBack;
            try

            {
                //get and update device id for the new connection
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Task.WaitAll blocks the calling thread until the connection attempt
                    // finishes. If the connect does not register an id, the TryGetValue below
                    // fails and no snapshot is requested.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var sdkId))
                {
                    // The receive callback is registered on this login before the snapshot request
                    // is sent, so the reply has a handler waiting for it.
                    NETClient.SetSnapRevCallBack(_snapCallbackMap[(int)channel.Id], sdkId);
                    // Quality, image size, mode and interval are passed through unchanged in the
                    // SDK's NET_SNAP_PARAMS. The last argument is IntPtr.Zero.
                    snap = NETClient.SnapPictureEx(sdkId, new NET_SNAP_PARAMS()
                        { Channel = (uint)channel.Number, Quality = (uint)quality, ImageSize = imageSize, mode = (uint)mode, InterSnap = interval },
                        IntPtr.Zero);

                }
            }
            catch (Exception e)
            {
                // Exceptions, including those from the blocking connect, are logged with the
                // device and channel number, and the method returns false.
                logger.Error(e, "There was an error taking picture for device {0} and channel {1}", device, channel.Number);
            }
            return snap;
        }

        /// <summary>
        /// Returns an IvsSettings in every case; callers must check IsValid. Keys that have a null
        /// check or a type test below are optional. Each other key is read with Value&lt;T&gt;() on
        /// an indexer result, so if it is missing the read fails, and the catch marks the result
        /// invalid.
        /// </summary>
        public IvsSettings GetSmartAudioSettings(Channel channel)
        {
           
            var result = new IvsSettings();
            try
            {
                var confManagerResultMotion = ConfigManagerGetConfig(channel,
                    "AudioDetect");
                if (!IsValidResult(confManagerResultMotion))
                {
                    // On an invalid fetch the result keeps all its defaults, with only IsValid set
                    // to false.
                    result.IsValid = false;
                    return result;
                }
    
                result.IsValid = true;
                var confTableJToken = confManagerResultMotion["params"]["table"];
                var confHandlerTableJToken = confManagerResultMotion["params"]["table"]["EventHandler"];

                result.IsAbnormalityDetectionEnabled =
                    confTableJToken["AnomalyDetect"].Value<bool>();
                result.IsMutationEnabled = confTableJToken["MutationDetect"].Value<bool>();
                result.Sensibility = confTableJToken["AnomalySensitive"].Value<int>();
                result.MutationThreshold = confTableJToken["MutationThreold"].Value<int>();
                // Each child of TimeSection is one day's array, and its position is cast to
                // DayOfWeek. Seven children therefore map Sunday through Saturday. This matches
                // the setters, which sort schedules by DayOfWeek before writing them.
                result.AudioPeriodList = confHandlerTableJToken["TimeSection"]!=null
                    ? confHandlerTableJToken["TimeSection"]
                        .Children()
                        .Select((c, i) => ParseJsonToSchedule((JArray)c, (DayOfWeek)i)).ToList():new List<Schedule>();

                result.AudioAntiDither = confHandlerTableJToken["Dejitter"].Value<int>();
                result.IsAudioChannelEnabled = confHandlerTableJToken["RecordEnable"].Value<bool>();
                // The device may send RecordChannels as an array or as a single number. A single
                // value such as 3 becomes the list [3]. TourChannels below is handled the same
                // way.
                result.AudioChannelList = confHandlerTableJToken["RecordChannels"] is JArray
                    ? confHandlerTableJToken["RecordChannels"].Values<int>().ToList()
                    : new List<int>(new[]
                        { confHandlerTableJToken["RecordChannels"].Value<int>() });
                result.AudioChannelDelay = confHandlerTableJToken["RecordLatch"].Value<int>();
                result.IsAudioAlarmEnabled = confHandlerTableJToken["AlarmOutEnable"].Value<bool>();
                // AlarmOutChannels and SnapshotChannels are optional, and a missing key yields an
                // empty list. MMSEnable is optional too and defaults to false.
                result.AudioAlarmList = confHandlerTableJToken["AlarmOutChannels"] != null
                    ? confHandlerTableJToken["AlarmOutChannels"].Children().Select(c => c.Value<int>())
                        .ToList()
                    : new List<int>();
                result.AudioAlarmDelay = confHandlerTableJToken["AlarmOutLatch"].Value<int>();
                result.IsAudioPtzEnabled = confHandlerTableJToken["PtzLinkEnable"].Value<bool>();
                // PtzLink entries are converted with the channel's Device, so the PTZ items are
                // tied to the device that owns this channel.
                result.AudioPtzList = confHandlerTableJToken["PtzLink"] != null
                    ? JTokenToPtzLinkList(confHandlerTableJToken["PtzLink"], channel.Device)
                    : new List<PtzItem>();
                result.IsAudioTourEnabled = confHandlerTableJToken["TourEnable"].Value<bool>();
                result.AudioTourList = confHandlerTableJToken["TourChannels"] is JArray
                    ? confHandlerTableJToken["TourChannels"].Values<int>().ToList()
                    : new List<int>(new[]
                        { confHandlerTableJToken["TourChannels"].Value<int>() });
                result.IsAudioPhotoEnabled = confHandlerTableJToken["SnapshotEnable"].Value<bool>();
                result.AudioPhotoList = confHandlerTableJToken["SnapshotChannels"] != null
                    ? confHandlerTableJToken["SnapshotChannels"].Children().Select(c => c.Value<int>()).ToList()
                    : new List<int>();
                result.IsAudioShowMessageEnabled = confHandlerTableJToken["TipEnable"].Value<bool>();
                result.IsAudioSendEmailEnabled = confHandlerTableJToken["MailEnable"].Value<bool>();
                result.IsAudioAlarmUploadEnabled = confHandlerTableJToken["MessageEnable"].Value<bool>();
                result.IsAudioBuzzerEnabled = confHandlerTableJToken["BeepEnable"].Value<bool>();
                result.IsAudioSmsEnabled = confHandlerTableJToken["MMSEnable"] != null
                    ? confHandlerTableJToken["MMSEnable"].Value<bool>()
                    : false;
            }
            catch (Exception ex)
            {
                // Fields read before the failing key keep their values. IsValid is still set to
                // false, so the partial data should not be used.
                logger.HandleDeviceSettingsException(ex, channel, result);
                result.IsValid = false;
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the write succeeds. The fetched result is only checked for null
        /// or empty. If params.table or its EventHandler is missing, the indexing below throws, the
        /// catch logs it, and the method returns false.
        /// </summary>
        public bool SetSmartAudioSettings(Channel channel, IvsSettings settings)
        {
            try
            {
                var confManagerResult = ConfigManagerGetConfig(channel,
                    "AudioDetect");
                if (confManagerResult == null || confManagerResult.Count == 0)
                    return false;
                // Only the EventHandler fields backed by IvsSettings are set here. TimeSection is
                // sorted by DayOfWeek, so list position matches the day index that
                // GetSmartAudioSettings reads back.
                var eventHandlerNew = new JObject
                {
                    {
                        "TimeSection",
                        JArray.FromObject(settings.AudioPeriodList
                            .OrderBy(s => s.DayOfWeek)
                            .Select(ParseScheduleToJson).ToArray())
                    },
                    { "Dejitter", settings.AudioAntiDither },
                    { "RecordEnable", settings.IsAudioChannelEnabled },
                    { "RecordChannels", new JArray(settings.AudioChannelList) },
                    { "RecordLatch", settings.AudioChannelDelay },
                    { "AlarmOutEnable", settings.IsAudioAlarmEnabled },
                    { "AlarmOutChannels", new JArray(settings.AudioAlarmList) },
                    { "AlarmOutLatch", settings.AudioAlarmDelay },
                    { "PtzLinkEnable", settings.IsAudioPtzEnabled },
                    { "PtzLink", PtzLinkListToJArray(settings.AudioPtzList, false) },
                    { "TourEnable", settings.IsAudioTourEnabled },
                    { "TourChannels", new JArray(settings.AudioTourList) },
                    { "SnapshotEnable", settings.IsAudioPhotoEnabled },
                    { "SnapshotChannels", new JArray(settings.AudioPhotoList) },
                    { "TipEnable", settings.IsAudioShowMessageEnabled },
                    { "MailEnable", settings.IsAudioSendEmailEnabled },
                    { "MessageEnable", settings.IsAudioAlarmUploadEnabled },
                    { "BeepEnable", settings.IsAudioBuzzerEnabled },
                    { "MMSEnable", settings.IsAudioSmsEnabled }
                };

                // AddMissingParams runs twice: first at the EventHandler level, then at the table
                // level, each time with the fetched token of that same level. The handler is
                // merged before it is nested, so the table-level call already receives the merged
                // handler. The returned object replaces the local one.
                eventHandlerNew = AddMissingParams(confManagerResult["params"]["table"]["EventHandler"],
                    eventHandlerNew);
                var audioDetectEventHandler = new JObject
                {
                    { "AnomalyDetect", settings.IsAbnormalityDetectionEnabled },
                    { "AnomalySensitive", settings.Sensibility },
                    {
                        "EventHandler",
                        eventHandlerNew
                    },
                    { "MutationDetect", settings.IsMutationEnabled },
                    { "MutationThreold", settings.MutationThreshold }
                };

                audioDetectEventHandler = AddMissingParams(confManagerResult["params"]["table"],
                    audioDetectEventHandler);

                // The merged table is written under the same AudioDetect name it was read from.
                return ConfigManagerSetConfig(channel, "AudioDetect", audioDetectEventHandler);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, settings);
            }

            return false;
        }

        /// <summary>
        /// Fetches both the VideoEncodeROI and the VideoAnalyseRule tables. The result has IsValid
        /// false when either fetch is invalid or when an exception is caught.
        /// </summary>
        public IvsSettings GetSmartFacialSettings(Channel channel)
        {
            var result = new IvsSettings();
            try
            {
                var confManagerResultMotion = ConfigManagerGetConfig(channel,
                    "VideoEncodeROI");
                var confManagerResult = ConfigManagerGetConfig(channel,
                    "VideoAnalyseRule");
                
                
                JObject Analysecaps=new JObject()
                {
                    { "method", "eventManager.getCaps" },
                    { "params",null }
                };

                


                
                if (!IsValidResult(confManagerResultMotion) || !IsValidResult(confManagerResult))
                {
                    result.IsValid = false;
                    return result;
                }
                result.IsValid = true; 
                var config = confManagerResult["params"]["table"];
              
               
              
                
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged with the channel and the partly built result, and the
                // method returns that result marked invalid.
                logger.HandleDeviceSettingsException(ex, channel, result);
                result.IsValid = false;
            }

            return result;
        }
    }
}
