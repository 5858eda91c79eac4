/*
 * Reads and writes three groups of channel settings: image colour ("VideoColor"), PTZ serial
 * control ("Ptz") and video-loss event handling ("LossDetect"). Each method fetches JSON with
 * ConfigManagerGetConfig and maps fields under params.table to model objects. Setters build a JSON
 * object and send it with ConfigManagerSetConfig. Getters return their model with IsValid false
 * when the result check fails or anything throws, and setters return false in the same cases,
 * after logging through logger.HandleDeviceSettingsException. The image and video-loss setters
 * read the current config first so that the table shape and unmodelled event-handler fields go
 * back as the device sent them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Starts from all-zero colour values and returns them with IsValid false if the result
        /// check fails. Any exception is caught, including one from a missing params or table node
        /// or a field that cannot be cast to int.
        /// </summary>
        public VisualEffect GetImageSettings(Channel channel)
        {
            var visualEffect = new VisualEffect(0, 0, 0, 0);

            try
            {
                var config = ConfigManagerGetConfig(channel, "VideoColor");
                if (!IsValidResult(config))
                {
                    visualEffect.IsValid = false;
                    return visualEffect;
                }

                // IsValid is set before parsing, so any later exception during parsing is what
                // turns it back to false in the catch.
                visualEffect.IsValid = true;

                // The table is either a single object or an array whose first element holds the
                // values, so the object itself or element 0 is used, which may be an inner array.
                // For an inner array only its element 0 is read.
                var table = config["params"]["table"].Type == JTokenType.Array ? config["params"]["table"].First() : config["params"]["table"];

                // Only the nested shape reaches this branch. For example, a table of
                // [[{"Brightness":50,...}]] gives First() = [{...}], which is read through element
                // 0. A table of [{...}] or a bare {...} takes the object branch.
                if (table is JArray)
                {
                    visualEffect.Brightness = (int)table[0]["Brightness"];
                    visualEffect.Contrast = (int)table[0]["Contrast"];
                    visualEffect.Hue = (int)table[0]["Hue"];
                    visualEffect.Saturation = (int)table[0]["Saturation"];
                }
                else
                {
                    visualEffect.Brightness = (int)table["Brightness"];
                    visualEffect.Contrast = (int)table["Contrast"];
                    visualEffect.Hue = (int)table["Hue"];
                    visualEffect.Saturation = (int)table["Saturation"];
                }
            }
            catch (Exception ex)
            {
                // The logged object holds whatever fields were parsed before the failure.
                logger.HandleDeviceSettingsException(ex, channel, visualEffect);
                visualEffect.IsValid = false;
            }

            return visualEffect;
        }

        /// <summary>
        /// Requires the current table to be an array. A single-object table makes this return false
        /// without writing anything. The current config is read so the array written back keeps its
        /// existing shape and other elements.
        /// </summary>
        public bool SetImageSettings(Channel channel, VisualEffect settings)
        {
            try
            {
                var config = ConfigManagerGetConfig(channel, "VideoColor");
                if (!IsValidResult(config) || config["params"]["table"].Type != JTokenType.Array)
                {
                    return false;
                }

                var table = config["params"]["table"] as JArray;
                // Holds only the four modelled colour values. It becomes the replacement once the
                // current profile has passed through AddDeepMissingParams.
                var obj = new JObject
                {
                    { "Brightness", settings.Brightness },
                    { "Contrast", settings.Contrast },
                    { "Hue", settings.Hue },
                    { "Saturation", settings.Saturation }
                };

                if (table != null && table.Count > 0)
                {
                    // The first profile: element 0, or element 0 of the inner array for the nested
                    // shape.
                    var profile = table.First().Type != JTokenType.Array ? table[0] : table[0][0];
                    // profile is a token inside table itself, so the Replace below edits table in
                    // place. The array sent afterwards therefore carries the new values without
                    // being rebuilt.
                    obj = AddDeepMissingParams(profile, obj);

                    // Only the first profile is replaced. Any further elements are sent back as
                    // read. If the table is empty, it is sent back empty.
                    profile.Replace(obj);
                }

                // The whole array is sent as the config value, not wrapped in a params or table
                // object.
                return ConfigManagerSetConfig(channel, "VideoColor", table);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, settings);
                return false;
            }
        }

        /// <summary>
        /// Address and ProtocolName are required. A protocol name missing from ProtocolNameMap
        /// throws KeyNotFoundException, and the catch turns that into IsValid false. If Attribute
        /// is absent, the four serial fields keep the defaults of a new PTZControlSettings.
        /// </summary>
        public PTZControlSettings GetPtzControlSettings(Channel channel)
        {
            var ptzControlSettings = new PTZControlSettings();

            try
            {
                var config = ConfigManagerGetConfig(channel, "Ptz");
                if (!IsValidResult(config))
                {
                    ptzControlSettings.IsValid = false;
                    return ptzControlSettings;
                }

                ptzControlSettings.IsValid = true;

                ptzControlSettings.Address = (int)config["params"]["table"]["Address"];
                ptzControlSettings.Protocol = DeviceSettingsMapper.ProtocolNameMap[(string)config["params"]["table"]["ProtocolName"]];

                if (config["params"]["table"]["Attribute"] != null)
                {
                    // Attribute is positional: index 0 is the transmission rate, 1 the address
                    // bit, 2 the parity and 3 the stop bit. A shorter array throws when indexed.
                    var table = config["params"]["table"]["Attribute"];

                    ptzControlSettings.TransmissionRate = DeviceSettingsMapper.TransmissionRateNameMap[(string)table[0]];
                    ptzControlSettings.AddressBit = DeviceSettingsMapper.AddressBitNameMap[(string)table[1]];
                    // Enum.Parse here is case-sensitive, so the device string must match a
                    // ParityType member name exactly.
                    ptzControlSettings.Parity = (ParityType)Enum.Parse(typeof(ParityType), (string)table[2]);
                    ptzControlSettings.StopBit = DeviceSettingsMapper.StopbitNameMap[(string)table[3]];
                }

            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, ptzControlSettings);
                ptzControlSettings.IsValid = false;
            }

            return ptzControlSettings;
        }

        /// <summary>
        /// Builds the whole Ptz table from the model without reading the current config, so only
        /// these four keys are sent.
        /// </summary>
        public bool SetPtzControlSettings(Channel channel, PTZControlSettings ptzControlSettings)
        {
            try
            {
                // The map lookups run in reverse, from enum value back to device name. First()
                // throws InvalidOperationException when no map entry has the value, and the catch
                // makes the method return false.
                var obj = new JObject
                {
                    { "Address", ptzControlSettings.Address },
                    { "Attribute", new JArray
                        {
                            ptzControlSettings.TransmissionRate,
                            ptzControlSettings.AddressBit,
                            Enum.GetName(typeof(ParityType), ptzControlSettings.Parity),
                            DeviceSettingsMapper.StopbitNameMap.Where(stopBit => stopBit.Value == ptzControlSettings.StopBit).First().Key
                        }
                    },
                    { "NumberInMatrixs", 0 },
                    { "ProtocolName", DeviceSettingsMapper.ProtocolNameMap.Where(protocolName => protocolName.Value == ptzControlSettings.Protocol).First().Key }
                };

                return ConfigManagerSetConfig(channel, "Ptz", obj);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, ptzControlSettings);
                return false;
            }
        }

        /// <summary>
        /// Enable, EventHandler and every *Enable and *Latch field are required, because the bool
        /// and int casts throw on a missing key and invalidate the whole result. Channel lists and
        /// TimeSection are optional and default to empty lists.
        /// </summary>
        public IvsSettings GetVideoLossSettings(Channel channel)
        {
            var ivsSettings = new IvsSettings();

            try
            {
                var config = ConfigManagerGetConfig(channel, "LossDetect");
                if (!IsValidResult(config))
                {
                    ivsSettings.IsValid = false;
                    return ivsSettings;
                }

                ivsSettings.IsValid = true;
                var eventhandlerToken = config["params"]["table"]["EventHandler"];
                ivsSettings.IsVideoLossDetectionEnabled = (bool)config["params"]["table"]["Enable"];
                // Each child of TimeSection is one day's array, and its index is cast to
                // DayOfWeek. Index 0 is Sunday, so seven children map to Sunday through Saturday.
                ivsSettings.VideoLossPeriodList = eventhandlerToken["TimeSection"] != null ?
                    eventhandlerToken["TimeSection"].Children().Select((c, i) => ParseJsonToSchedule((JArray)c, (DayOfWeek)i)).ToList() : new List<Schedule>();

                // Video channel recording
                ivsSettings.IsVideoLossChannelRecordingEnabled = (bool)eventhandlerToken["RecordEnable"];
                ivsSettings.VideoLossRecordingChannelList = eventhandlerToken["RecordChannels"] != null ?
                    eventhandlerToken["RecordChannels"].Children().Select(c => (int)c).ToList() : new List<int>();
                ivsSettings.VideoLossRecordingDelay = (int)eventhandlerToken["RecordLatch"];

                // Alarm output
                ivsSettings.IsVideoLossAlarmEnabled = (bool)eventhandlerToken["AlarmOutEnable"];
                ivsSettings.VideoLossAlarmList = eventhandlerToken["AlarmOutChannels"] != null ?
                    eventhandlerToken["AlarmOutChannels"].Children().Select(c => (int)c).ToList() : new List<int>();
                ivsSettings.VideoLossAlarmDelay = (int)eventhandlerToken["AlarmOutLatch"];

                // Ptz activation
                ivsSettings.IsVideoLossPtzEnabled = (bool)eventhandlerToken["PtzLinkEnable"];
                // PtzLink entries are converted with the channel's device passed along.
                ivsSettings.VideoLossPtzControls = eventhandlerToken["PtzLink"] != null ?
                    JTokenToPtzLinkList(eventhandlerToken["PtzLink"], channel.Device) : new List<PtzItem>();

                // Tour
                if (eventhandlerToken["MonitorTour"] != null)
                {
                    // For an array, the first element carrying a Channels or Enable key is used,
                    // and element 0 is the fallback. For example, [{},
                    // {"Enable":true,"Channels":[2]}] selects index 1, giving tour enabled with
                    // channels [2]. An empty array makes the fallback throw
                    // ArgumentOutOfRangeException, so the result becomes invalid.
                    JToken monitorTourToken = null;

                    if (eventhandlerToken["MonitorTour"].Type == JTokenType.Array)
                    {
                        for (var i = 0; i < eventhandlerToken["MonitorTour"].Count(); i++)
                        {
                            var token = eventhandlerToken["MonitorTour"][i];
                            if (token == null)
                                continue;

                            if (token["Channels"] != null || token["Enable"] != null)
                            {
                                monitorTourToken = token;
                                break;
                            }
                        }

                        if (monitorTourToken == null)
                        {
                            monitorTourToken = eventhandlerToken["MonitorTour"][0];
                        }
                    }
                    else
                    {
                        monitorTourToken = eventhandlerToken["MonitorTour"];
                    }

                    // If the selected element has no Enable key, the bool cast throws and the
                    // result becomes invalid.
                    ivsSettings.IsVideoLossTourEnabled = (bool)monitorTourToken["Enable"];
                    ivsSettings.VideoLossTourList = (monitorTourToken["Channels"] != null) ?
                        monitorTourToken["Channels"].Children().Select(c => (int)c).ToList() : new List<int>();
                }
                else
                {
                    ivsSettings.IsVideoLossTourEnabled = false;
                    ivsSettings.VideoLossTourList = new List<int>();
                }

                // Snapshot
                ivsSettings.IsVideoLossSnapshotEnabled = (bool)eventhandlerToken["SnapshotEnable"];  
                ivsSettings.VideoLossSnapshotList = eventhandlerToken["SnapshotChannels"] != null
                    ? eventhandlerToken["SnapshotChannels"].Children().Select(c => (int)c).ToList() : new List<int>();

                // Show message
                ivsSettings.IsVideoLossShowMessageEnabled = (bool)eventhandlerToken["TipEnable"];

                // Send email
                ivsSettings.IsVideoLossSendEmailEnabled = (bool)eventhandlerToken["MailEnable"];

                // Alarm upload
                ivsSettings.IsVideoLossAlarmUploadEnabled = (bool)eventhandlerToken["MessageEnable"];

                // Buzzer
                ivsSettings.IsVideoLossBuzzerEnabled = (bool)eventhandlerToken["BeepEnable"];
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, ivsSettings);
                ivsSettings.IsValid = false;
            }

            return ivsSettings;
        }

        /// <summary>
        /// Returns false unless the result passes IsValidResultAndTable and EventHandler exists and
        /// is not JSON null. Only Enable and EventHandler are sent at the top level.
        /// </summary>
        public bool SetVideoLossSettings(Channel channel, IvsSettings settings)
        {
            try
            {
                var config = ConfigManagerGetConfig(channel, "LossDetect");
                if (!IsValidResultAndTable(config) || config["params"]["table"]["EventHandler"] == null || config["params"]["table"]["EventHandler"].Type == JTokenType.Null)
                {
                    return false;
                }

                var eventhandlerToken = config["params"]["table"]["EventHandler"];

                var monitortourtab = new JObject
                {
                    {"Enable", settings.IsVideoLossTourEnabled },
                    { "Channels", new JArray(settings.VideoLossTourList) }
                };
                // If MonitorTour is absent or is not an array, the new object is written in its
                // place.
                JToken monitorTourToken = monitortourtab;
                if (eventhandlerToken["MonitorTour"] != null) 
                {
                    // Uses the same test as the getter, a Channels or Enable key, to find the tour
                    // element. The first match is replaced, or the new object is appended when
                    // none matches. All other elements are kept in place.
                    if (eventhandlerToken["MonitorTour"].Type == JTokenType.Array)
                    {
                        var monitortournode = (eventhandlerToken["MonitorTour"] as JArray);
                        if (monitortournode != null)
                        {
                            bool found = false;
                            for (var i = 0; i < monitortournode.Count; i++)
                            {
                                var token = monitortournode[i];
                                if (token == null)
                                    continue;

                                if (token["Channels"] != null || token["Enable"] != null)
                                {
                                    monitortournode[i] = monitortourtab;
                                    found = true;
                                    break;
                                }
                            }
                            if (!found) 
                            {
                                monitortournode.Add(monitortourtab);
                            }

                            monitorTourToken = monitortournode;
                        }
                    }
                }

                // The schedule list is sorted by DayOfWeek, so Sunday comes first. With all seven
                // days present, position i is read back as DayOfWeek i by the getter.
                var obj = new JObject
                {
                    { "Enable", settings.IsVideoLossDetectionEnabled },
                    { "EventHandler",  new JObject
                        {
                            { "TimeSection", JArray.FromObject(settings.VideoLossPeriodList.OrderBy(s => s.DayOfWeek).Select(ParseScheduleToJson).ToArray()) },
                            { "RecordEnable", settings.IsVideoLossChannelRecordingEnabled },
                            { "RecordChannels", new JArray(settings.VideoLossRecordingChannelList) },
                            { "RecordLatch", settings.VideoLossRecordingDelay },
                            { "AlarmOutEnable", settings.IsVideoLossAlarmEnabled },
                            { "AlarmOutChannels", new JArray(settings.VideoLossAlarmList) },
                            { "AlarmOutLatch", settings.VideoLossAlarmDelay },
                            { "PtzLinkEnable", settings.IsVideoLossPtzEnabled },
                            { "PtzLink", PtzLinkListToJArray(settings.VideoLossPtzControls, false) },
                            { "MonitorTour", monitorTourToken },
                            { "SnapshotEnable", settings.IsVideoLossSnapshotEnabled },
                            { "SnapshotChannels", new JArray(settings.VideoLossSnapshotList) },
                            { "TipEnable", settings.IsVideoLossShowMessageEnabled },
                            { "MailEnable", settings.IsVideoLossSendEmailEnabled },
                            { "MessageEnable", settings.IsVideoLossAlarmUploadEnabled },
                            { "BeepEnable", settings.IsVideoLossBuzzerEnabled }, 
                            { "Dejitter", eventhandlerToken["Dejitter"] },
                            { "LogEnable", eventhandlerToken["LogEnable"] },
                            { "MMSEnable", eventhandlerToken["MMSEnable"] },
                            { "MatrixEnable", eventhandlerToken["MatrixEnable"] },
                            { "MatrixChannels", eventhandlerToken["MatrixChannels"] },
                            { "SnapshotPeriod", eventhandlerToken["SnapshotPeriod"] },
                            { "SnapshotTimes", eventhandlerToken["SnapshotTimes"] },
                            { "VoiceEnable", eventhandlerToken["VoiceEnable"] },
                        }
                    }
                };
                // The rebuilt EventHandler replaces the old one as a whole. Any handler key not
                // listed above is not sent.
                return ConfigManagerSetConfig(channel, "LossDetect", obj);
            }
            catch (Exception ex)
            {
                // Exceptions from building the JSON are logged with the incoming settings and
                // reported as false, including one thrown while converting the PTZ links.
                logger.HandleDeviceSettingsException(ex, channel, settings);
                return false;
            }
        }
    }
}
