/*
 * Reads and writes camera settings through ConfigManagerGetConfig and ConfigManagerSetConfig,
 * translating between the device's JSON replies (values under params.table) and the model objects
 * IvsSettings, AlarmItem and AbnormalitySettings. The face-detection writer reads both
 * VideoAnalyseRule and VideoEncodeROI first. It then finds or appends a FaceDetection entry in the
 * rule table, builds its event handler from the settings, merges it with an existing handler
 * through AddMissingParams, and writes both sections back. The alarm-input getter maps one
 * channel's Alarm table onto an AlarmItem. The alarm-input setter reads the current config first
 * so that it can carry over fields the model does not hold. Every method catches exceptions and
 * passes them to logger.HandleDeviceSettingsException, reporting failure as false, IsValid = false
 * or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using MoreLinq;
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using Type = System.Type;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Returns true only when both writes succeed. It returns false if either read fails, if
        /// the rule table is missing, or if the table has none of the face, abnormal or
        /// cross-region rules.
        /// </summary>
        public bool SetSmartFacialSettings(Channel channel, IvsSettings settings)
        {
            try
            {
                // Both sections are read before anything is written, so a failed read returns
                // false with the device untouched.
                JObject resultVideoEncodeRoi = ConfigManagerGetConfig(channel, "VideoEncodeROI");
                JObject result = ConfigManagerGetConfig(channel, "VideoAnalyseRule");
                if (!IsValidResult(resultVideoEncodeRoi) || !IsValidResult(result))
                    return false;

                JArray table = result["params"]["table"] as JArray;
                // A value of -1 means no rule of that type was found.
                int facialIndex = -1, abnormalIndex = -1, crossRegionIndex = -1, crossLineIndex = -1, leftIndex = -1;
                if (table != null)
                {
                    // The index counts only the JObject entries, in order. When several entries
                    // share a type, the last one wins.
                    table.Where(obj => obj is JObject).ForEach((jToken, index) =>
                    {
                        JObject jObject = (JObject)jToken;
                        // A face rule is recognised by either its Type or its Name.
                        if (jObject["Type"].Value<string>() == "FaceDetection" ||
                            jObject["Name"].Value<string>() == "FaceDetection")
                            facialIndex = index;
                        if (jObject["Type"].Value<string>() == "VideoAbnormalDetection")
                            abnormalIndex = index;
                        if (jObject["Type"].Value<string>() == "CrossRegionDetection")
                            crossRegionIndex = index; //Region
                        if (jObject["Type"].Value<string>() == "CrossLineDetection")
                            crossLineIndex = index; //Line
                        if (jObject["Type"].Value<string>() == "LeftDetection")
                            leftIndex = index;
                    });

                    // A table holding only left-detection or cross-line rules still fails here,
                    // because only the face, abnormal and cross-region rules are checked.
                    if (facialIndex == -1 && abnormalIndex == -1 && crossRegionIndex == -1)
                    {
                        logger.Error("Failed to save Facial SmartConfig on Device:Channel: {0}:{1}",
                            channel.Device.Name, channel.Number);
                        return false;
                    }

                    // The size filter is copied from the first existing rule in this order: face,
                    // left, cross-line, cross-region. If only an abnormal rule exists, sizeIndex
                    // stays -1 and SizeFilter is sent as null.
                    int sizeIndex = facialIndex != -1
                        ? facialIndex
                        : leftIndex != -1
                            ? leftIndex
                            : crossLineIndex != -1
                                ? crossLineIndex
                                : crossRegionIndex;

                    int id;
                    // With no face rule, facialIndex is pointed at the abnormal or cross-region
                    // rule only so that its EventHandler can feed AddMissingParams below. The new
                    // rule goes into an empty slot appended at the end, and id is the old count.
                    // For example, with 3 entries and an abnormal rule at 1, facialIndex becomes
                    // 1, id becomes 3, the table grows to 4 entries, and the new rule is stored at
                    // table[3].
                    if (facialIndex == -1)
                    {
                        if (abnormalIndex != -1)
                            facialIndex = abnormalIndex;
                        else if (crossRegionIndex != -1)
                            facialIndex = crossRegionIndex;

                        id = table != null ? table.Children().Count() : facialIndex;
                        table?.Add(new JObject());
                    }
                    else id = facialIndex;

                    // Periods are sorted by DayOfWeek, so TimeSection runs Sunday to Saturday.
                    // That matches GetAlarmSettings, which reads each TimeSection position as a
                    // DayOfWeek.
                    JObject eventHandler = new JObject
                    {
                        {
                            "TimeSection",
                            JArray.FromObject(
                                settings.FacialPeriodList.OrderBy(s => s.DayOfWeek)
                                    .Select(ParseScheduleToJson)
                                    .ToArray())
                        },
                        { "Dejitter", settings.FacialAntiDither },
                        { "RecordEnable", settings.IsFacialChannelEnabled },
                        { "RecordChannels", new JArray(settings.FacialChannelList) },
                        { "RecordLatch", settings.FacialChannelDelay },
                        { "AlarmOutEnable", settings.IsFacialAlarmEnabled },
                        { "AlarmOutChannels", new JArray(settings.FacialAlarmList) },
                        { "AlarmOutLatch", settings.FacialAlarmDelay },
                        { "PtzLinkEnable", settings.IsFacialPtzEnabled },
                        { "PtzLink", PtzLinkListToJArray(settings.FacialPtzList, false) },
                        { "TourEnable", settings.IsFacialTourEnabled },
                        { "TourChannels", new JArray(settings.FacialTourList) },
                        { "SnapshotEnable", settings.IsFacialPhotoEnabled },
                        { "SnapshotChannels", new JArray(settings.FacialPhotoList) },
                        { "TipEnable", settings.IsFacialShowMessageEnabled },
                        { "MailEnable", settings.IsFacialSendEmailEnabled },
                        { "MessageEnable", settings.IsFacialAlarmUploadEnabled },
                        { "BeepEnable", settings.IsFacialBuzzerEnabled },
                        { "MMSEnable", settings.IsFacialSmsEnabled }
                    };
                    // The handler stored at facialIndex (the face rule itself, or the borrowed
                    // rule) is passed with the new handler to AddMissingParams, and its return
                    // value is what gets sent.
                    eventHandler = AddMissingParams(result["params"]["table"][facialIndex]["EventHandler"], eventHandler);

                    // DetectRegion, HumanFaceTypes, MinDuration and TriggerTargets are fixed
                    // values and are not taken from the settings.
                    JObject detectRegionConfig = new JObject
                    {
                        { "DetectRegion", null },
                        { "HumanFaceTypes", new JArray { "Normal" } },
                        { "SizeFilter", sizeIndex != -1 ? result["params"]["table"][sizeIndex]["Config"]["SizeFilter"] : null },
                        { "MinDuration", 10 }, {"TriggerTargets", 1}
                    };

                    // Id equals the slot the rule occupies, so an appended rule gets the previous
                    // entry count as its id.
                    JObject data = new JObject
                    {
                        { "Enable", settings.IsFacialDetectionEnabled },
                        { "Config", detectRegionConfig },
                        { "EventHandler", eventHandler },
                        { "Id", id },
                        { "Name", "FaceDetection" },
                        { "ObjectTypes", new JArray { "Human" } },
                        { "PtzPresetId", 0 },
                        { "TrackEnable", false },
                        { "Type", "FaceDetection" }
                    };


                    if (table != null)
                    {
                        // Replaces the entry in place, either the existing face rule or the
                        // appended empty slot, and then sends the whole table as the new
                        // VideoAnalyseRule.
                        table[id] = data;
                        JArray analyseRuleArray = new JArray(table);
                        bool resultIvs = ConfigManagerSetConfig(channel, "VideoAnalyseRule", analyseRuleArray);

                        JObject videoEncodeRoiConfig = new JObject
                        {
                            {"DynamicTrack", settings.IsFacialEnhancementEnabled}
                        };
                        // DynamicTrack is the only value taken from the settings. It is passed
                        // with the device's current VideoEncodeROI table to AddMissingParams
                        // before the write.
                        videoEncodeRoiConfig = AddMissingParams(resultVideoEncodeRoi["params"]["table"], videoEncodeRoiConfig);
                        bool resultVideoEnhancement = ConfigManagerSetConfig(channel, "VideoEncodeROI", videoEncodeRoiConfig);
                        // Both writes have already run by this point, so a failed analyse-rule
                        // write does not stop the ROI write. The & only combines the two results.
                        return resultIvs & resultVideoEnhancement;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, settings);
            }

            // Reached after an exception or when the rule table is null.
            return false;
        }

        /// <summary>
        /// Never returns null. A failed read or an exception yields an item with IsValid set to
        /// false.
        /// </summary>
        public AlarmItem GetAlarmSettings(Device device, int alarmChannel)
        {
            AlarmItem item = new AlarmItem();
            try
            {
                JObject result = ConfigManagerGetConfig(device, "Alarm", alarmChannel);
                if (!IsValidResult(result))
                {
                    item.IsValid = false;
                    return item;
                }

                item.IsValid = true;
                // For a single alarm channel the table is one object, not an array.
                JToken eventHandler = result["params"]["table"]["EventHandler"];
                item.IsEnabled = result["params"]["table"]["Enable"].Value<bool>();
                // Each TimeSection entry maps by position to a day: entry 0 becomes Sunday, entry
                // 1 Monday, and so on up to entry 6 for Saturday.
                item.PeriodList = eventHandler["TimeSection"] != null
                    ? eventHandler["TimeSection"].Children().Select((c, i) => ParseJsonToSchedule((JArray)c, (DayOfWeek)i)).ToList()
                    : new List<Schedule>();
                // Scalar fields are read without the null checks used for the lists. Any exception
                // lands in the catch, which marks the item invalid.
                item.EventDuration = eventHandler["Dejitter"].Value<int>();
                item.IsChannelRecordingEnabled = eventHandler["RecordEnable"].Value<bool>();
                item.ChannelRecordingList = eventHandler["RecordChannels"] != null
                    ? eventHandler["RecordChannels"].Children().Select(c => c.Value<int>()).ToList()
                    : new List<int>();
                item.ChannelRecordingDelay = eventHandler["RecordLatch"].Value<int>();
                item.IsAlarmOutputEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
                item.AlarmOutputDelay = eventHandler["AlarmOutLatch"].Value<int>();
                item.AlarmOutputList = eventHandler["AlarmOutChannels"] != null
                    ? eventHandler["AlarmOutChannels"].Children().Select(c => c.Value<int>()).ToList()
                    : new List<int>();
                item.IsPtzLinkEnabled = eventHandler["PtzLinkEnable"].Value<bool>();
                item.PtzControls = eventHandler["PtzLink"] != null
                    ? JTokenToPtzLinkList(eventHandler["PtzLink"], device)
                    : new List<PtzItem>();
                item.IsSnapshotEnabled = eventHandler["SnapshotEnable"].Value<bool>();
                item.SnapshotList = eventHandler["SnapshotChannels"] != null
                    ? eventHandler["SnapshotChannels"].Children().Select(c => c.Value<int>()).ToList()
                    : new List<int>();
                // MonitorTour can arrive as an array or as a single object. An array, or a token
                // with one child, uses its first element, and anything else is read as the tour
                // object itself. A missing MonitorTour means touring is off with no channels.
                if (eventHandler["MonitorTour"] != null)
                {
                    JToken monitorTour;
                    if (eventHandler["MonitorTour"].Count() == 1 || eventHandler["MonitorTour"] is JArray)
                        monitorTour = eventHandler["MonitorTour"][0];
                    else
                        monitorTour = eventHandler["MonitorTour"];

                    item.IsTourEnabled = monitorTour["Enable"].Value<bool>();
                    item.TourList = monitorTour["Channels"] != null
                        ? monitorTour["Channels"].Children().Select(c => c.Value<int>()).ToList()
                        : new List<int>();
                }
                else
                {
                    item.IsTourEnabled = false;
                    item.TourList = new List<int>();
                }
                item.IsAlarmUploadEnabled = eventHandler["MessageEnable"].Value<bool>();
                item.IsBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
                item.IsShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();
                item.IsSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();

                item.Name = result["params"]["table"]["Name"] != null ? result["params"]["table"]["Name"].Value<string>() : string.Empty;
                // AlarmType keeps its default when the device sends no SensorType. Otherwise the
                // sensor name is looked up in AlarmTypeNameMap.
                if (result["params"]["table"]["SensorType"] != null)
                    item.AlarmType = DeviceSettingsMapper.AlarmTypeNameMap[result["params"]["table"]["SensorType"].Value<string>()];
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, item);
                item.IsValid = false;
            }

            return item;
        }

        /// <summary>
        /// Reads the current Alarm config first so that fields AlarmItem does not model can be
        /// copied back unchanged: LogEnable, MMSEnable, MatrixEnable, SnapshotPeriod, SnapshotTimes
        /// and VoiceEnable. A failed read returns false without writing.
        /// </summary>
        public bool SetAlarmSettings(Device device, AlarmItem alarmItem)
        {
            try
            {
                JObject result = ConfigManagerGetConfig(device, "Alarm", alarmItem.ChannelNumber);
                if (!IsValidResult(result))
                    return false;
                JObject data = new JObject();
                data["Enable"] = alarmItem.IsEnabled;
                data["EventHandler"] = new JObject();
                data["EventHandler"]["AlarmOutChannels"] = new JArray(alarmItem.AlarmOutputList);
                data["EventHandler"]["AlarmOutEnable"] = alarmItem.IsAlarmOutputEnabled;
                data["EventHandler"]["AlarmOutLatch"] = alarmItem.AlarmOutputDelay;
                data["EventHandler"]["BeepEnable"] = alarmItem.IsBuzzerEnabled;
                data["EventHandler"]["Dejitter"] = alarmItem.EventDuration;
                data["EventHandler"]["LogEnable"] = result["params"]["table"]["EventHandler"]["LogEnable"];
                data["EventHandler"]["MMSEnable"] = result["params"]["table"]["EventHandler"]["MMSEnable"];
                data["EventHandler"]["MailEnable"] = alarmItem.IsSendEmailEnabled;
                data["EventHandler"]["MatrixEnable"] = result["params"]["table"]["EventHandler"]["MatrixEnable"];
                data["EventHandler"]["MessageEnable"] = alarmItem.IsAlarmUploadEnabled;
                // MonitorTour is always written as a one-element array, which GetAlarmSettings
                // reads back through element 0.
                data["EventHandler"]["MonitorTour"] = new JArray(
                    new JObject { { "Channels", new JArray(alarmItem.TourList) }, { "Enable", alarmItem.IsTourEnabled } }
                );
                data["EventHandler"]["PtzLink"] = PtzLinkListToJArray(alarmItem.PtzControls, false);
                data["EventHandler"]["PtzLinkEnable"] = alarmItem.IsPtzLinkEnabled;
                data["EventHandler"]["RecordChannels"] = new JArray(alarmItem.ChannelRecordingList);
                data["EventHandler"]["RecordEnable"] = alarmItem.IsChannelRecordingEnabled;
                data["EventHandler"]["RecordLatch"] = alarmItem.ChannelRecordingDelay;
                data["EventHandler"]["SnapshotChannels"] = new JArray(alarmItem.SnapshotList);
                data["EventHandler"]["SnapshotEnable"] = alarmItem.IsSnapshotEnabled;
                data["EventHandler"]["SnapshotPeriod"] = result["params"]["table"]["EventHandler"]["SnapshotPeriod"];
                data["EventHandler"]["SnapshotTimes"] = result["params"]["table"]["EventHandler"]["SnapshotTimes"];
                // Unlike the facial writer, this keeps PeriodList in its given order. Because the
                // reader maps position to DayOfWeek, PeriodList must already run Sunday to
                // Saturday for the round trip to hold.
                data["EventHandler"]["TimeSection"] =
                    new JArray(alarmItem.PeriodList.Select(ParseScheduleToJson));
                data["EventHandler"]["TipEnable"] = alarmItem.IsShowMessageEnabled;
                data["EventHandler"]["VoiceEnable"] = result["params"]["table"]["EventHandler"]["VoiceEnable"];
                data["Name"] = alarmItem.Name;
                // Reverse lookup in AlarmTypeNameMap turns the AlarmType back into the device's
                // sensor name.
                data["SensorType"] =
                    DeviceSettingsMapper.GetKeyByValue(DeviceSettingsMapper.AlarmTypeNameMap, alarmItem.AlarmType);
                return ConfigManagerSetConfig(device, "Alarm", data, alarmItem.ChannelNumber);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, alarmItem);
                return false;
            }
        }

        /// <summary>
        /// Sends an object holding only Name, without reading the current config first.
        /// </summary>
        public bool SetAlarmName(Device device, AlarmItem alarmItem)
        {
            try
            {
                JObject data = new JObject();
                data["Name"] = alarmItem.Name;
                return ConfigManagerSetConfig(device, "Alarm", data, alarmItem.ChannelNumber);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, alarmItem);
                return false;
            }
        }

        /// <summary>
        /// Has three outcomes. It returns null when the read fails or params is JSON null, returns
        /// settings with IsValid set to false after an exception, and otherwise returns the filled
        /// settings.
        /// </summary>
        public AbnormalitySettings GetStorageNonexistentSettings(Device device)
        {
            AbnormalitySettings settings = new AbnormalitySettings();
            try
            {
                // Channel -1 is passed because this event is read per device rather than per
                // channel.
                JObject result = ConfigManagerGetConfig(device, "StorageNotExist", -1);
                if (!IsValidResult(result) || result["params"].Type == JTokenType.Null)
                    return null;
                JToken table = result["params"]["table"];
                JToken eventHandler = result["params"]["table"]["EventHandler"];

                settings.IsStorageDetectionEnabled = table["Enable"].Value<bool>();

                settings.IsStorageAlarmEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
                settings.StorageAlarmDelay = eventHandler["AlarmOutLatch"].Value<int>();
                settings.IsStorageShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();
                settings.IsStorageSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();
                settings.IsStorageAlarmUploadEnabled = eventHandler["MessageEnable"].Value<bool>();
                settings.IsStorageBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
                if (eventHandler["AlarmOutChannels"] != null)
                {
                    // An array supplies every channel, and a single non-null value becomes a
                    // one-element list. A JSON null leaves StorageAlarmList as constructed, while
                    // an absent key sets it to null.
                    if (eventHandler["AlarmOutChannels"] is JArray)
                        settings.StorageAlarmList = eventHandler["AlarmOutChannels"].Values<int>().ToList();
                    else if (eventHandler["AlarmOutChannels"].Type != JTokenType.Null)
                        settings.StorageAlarmList = new List<int> { eventHandler["AlarmOutChannels"].Value<int>() };
                }
                else
                    settings.StorageAlarmList = null;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }
    }
}
