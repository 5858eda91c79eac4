/*
 * Reads and writes a camera channel's masking and motion detection configuration, converting
 * between the device's JSON config tables and IvsSettings. Both getters fetch a table with
 * ConfigManagerGetConfig, validate it, and copy fields from "params.table" and its "EventHandler"
 * object. Any error is logged and reported as IsValid = false rather than thrown. The setter first
 * reads the current "BlindDetect" config, so it can keep the layout of MonitorTour and several
 * EventHandler keys it does not model, then sends a rebuilt table through ConfigManagerSetConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using ValvoTec.Core.Utils;
using ValvoTec.Model.DeviceSettings;


namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ValvoTec.Core.ICameraSDK
    {
        /// <summary>
        /// Always returns a non-null IvsSettings object, whose IsValid tells the caller whether the
        /// "BlindDetect" read succeeded. The result is checked only with IsValidResult. If "params"
        /// or "table" is absent, the indexing below throws and the catch block handles it.
        /// </summary>
        public ValvoTec.Model.DeviceSettings.IvsSettings GetCameraMaskingSettings(ValvoTec.Model.Devices.Channel channel)
        {
            ValvoTec.Model.DeviceSettings.IvsSettings ivsSettings = new ValvoTec.Model.DeviceSettings.IvsSettings();
            try
            {
                var methodResult = this.ConfigManagerGetConfig(channel, "BlindDetect");
                if (!this.IsValidResult(methodResult))
                {
                    ivsSettings.IsValid = false;
                    return ivsSettings;
                }
                // IsValid is set to true before any field is parsed. A later exception sets it
                // back to false in the catch block, so a failed read can leave some fields filled
                // while IsValid is false.
                ivsSettings.IsValid = true;
                var jEventHandler = methodResult["params"]["table"]["EventHandler"];
                ivsSettings.IsCameraMaskingDetectionEnabled = methodResult["params"]["table"]["Enable"].Value<bool>();
                // Each child of TimeSection is one day's array, and its index is cast to
                // DayOfWeek, so index 0 is Sunday, 1 is Monday, and so on. For example, the third
                // child (i = 2) becomes Tuesday's schedule.
                ivsSettings.CameraMaskingPeriodList = jEventHandler["TimeSection"] != null ?
                 jEventHandler["TimeSection"].Children().Select((c, i) => this.ParseJsonToSchedule((JArray)c, (System.DayOfWeek)i)).ToList() :
                 new List<ValvoTec.Model.Schedule>();
                ivsSettings.CameraMaskingSensitivity = methodResult["params"]["table"]["Level"].Value<int>();
                // List keys are null-checked and default to empty lists, but scalar keys such as
                // RecordEnable are read directly. A missing scalar key makes Value throw, which
                // ends parsing through the catch block.
                ivsSettings.IsCameraMaskingChannelRecordingEnabled = jEventHandler["RecordEnable"].Value<bool>();
                ivsSettings.CameraMaskingRecordingChannelList = jEventHandler["RecordChannels"] != null ?
                jEventHandler["RecordChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                ivsSettings.CameraMaskingRecordingDelay = jEventHandler["RecordLatch"].Value<int>();
                ivsSettings.IsCameraMaskingAlarmEnabled = jEventHandler["AlarmOutEnable"].Value<bool>();
                ivsSettings.CameraMaskingAlarmList = jEventHandler["AlarmOutChannels"] != null ?
                jEventHandler["AlarmOutChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                ivsSettings.CameraMaskingAlarmDelay = jEventHandler["AlarmOutLatch"].Value<int>();
                ivsSettings.IsCameraMaskingPtzEnabled = jEventHandler["PtzLinkEnable"].Value<bool>();
                // PtzLink entries are turned into PtzItem objects by JTokenToPtzLinkList, which
                // also receives the channel's device.
                ivsSettings.CameraMaskingPtzControls = jEventHandler["PtzLink"] != null ?
                    JTokenToPtzLinkList(jEventHandler["PtzLink"], channel.Device) :
                    new List<PtzItem>();
                // MonitorTour may be a single object or an array. For an array, the first element
                // that has "Channels" or "Enable" is used; for example, in [ {}, {"Enable":true} ]
                // element 1 is chosen. If no element qualifies, element 0 is used. An empty array
                // makes that fallback throw, which the catch block handles.
                if (jEventHandler["MonitorTour"] != null)
                {
                    JToken jElem = null;
                    if (jEventHandler["MonitorTour"].Type == JTokenType.Array)
                    {
                        for (int i = 0; i < jEventHandler["MonitorTour"].Count(); i++)
                        {
                            var jElemCandidate = jEventHandler["MonitorTour"][i];
                            if (jElemCandidate != null && (jElemCandidate["Channels"] != null || jElemCandidate["Enable"] != null))
                            {
                                jElem = jElemCandidate;
                                break;
                            }
                        }
                        if (jElem == null)
                        {
                            jElem = jEventHandler["MonitorTour"][0];
                        }
                    }
                    else
                    {
                        jElem = jEventHandler["MonitorTour"];
                    }
                    // When the fallback element has no "Enable" key, this read throws and the
                    // whole result becomes invalid.
                    ivsSettings.IsCameraMaskingTourEnabled = jElem["Enable"].Value<bool>();
                    ivsSettings.CameraMaskingTourList = jElem["Channels"] != null ?
                    jElem["Channels"].Children().Select(c => c.Value<int>()).ToList() :
                    new List<int>();
                }
                else
                {
                    // A device table with no MonitorTour key yields a disabled tour with no
                    // channels instead of an error.
                    ivsSettings.IsCameraMaskingTourEnabled = false;
                    ivsSettings.CameraMaskingTourList = new List<int>();
                }
                ivsSettings.IsCameraMaskingSnapshotEnabled = jEventHandler["SnapshotEnable"].Value<bool>();
                ivsSettings.CameraMaskingSnapshotList = jEventHandler["SnapshotChannels"] != null ?
                jEventHandler["SnapshotChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                // The device key names differ from the setting names: TipEnable maps to
                // show-message, MessageEnable to alarm upload, and BeepEnable to buzzer. The
                // setter writes these same pairs back.
                ivsSettings.IsCameraMaskingShowMessageEnabled = jEventHandler["TipEnable"].Value<bool>();
                ivsSettings.IsCameraMaskingSendEmailEnabled = jEventHandler["MailEnable"].Value<bool>();
                ivsSettings.IsCameraMaskingAlarmUploadEnabled = jEventHandler["MessageEnable"].Value<bool>();
                ivsSettings.IsCameraMaskingBuzzerEnabled = jEventHandler["BeepEnable"].Value<bool>();
            }
            catch (Exception ex)
            {
                // The partly filled settings object is passed to the logger together with the
                // exception, and the object is still returned to the caller.
                logger.HandleDeviceSettingsException(ex, channel, ivsSettings);
                ivsSettings.IsValid = false;
            }
            return ivsSettings;
        }
        /// <summary>
        /// Works as read-modify-write. It returns false if the current "BlindDetect" config cannot
        /// be read or has no usable EventHandler, and also on any exception, which is logged.
        /// Otherwise it returns whatever ConfigManagerSetConfig reports.
        /// </summary>
        public bool SetCameraMaskingSettings(ValvoTec.Model.Devices.Channel channel, ValvoTec.Model.DeviceSettings.IvsSettings settings)
        {
            try
            {
                var methodResult = this.ConfigManagerGetConfig(channel, "BlindDetect");
                // The fetched EventHandler must exist and must not be JSON null, because its
                // MonitorTour layout and several of its values are copied into the new table.
                if (!this.IsValidResultAndTable(methodResult) || methodResult["params"]["table"]["EventHandler"] == null || methodResult["params"]["table"]["EventHandler"].Type == JTokenType.Null)
                {
                    return false;
                }

                var jEventHandler = methodResult["params"]["table"]["EventHandler"];

                // This object holds the tour values from settings in the same shape the getter
                // reads: an "Enable" flag and a "Channels" array.
                var monitorTourObj = new JObject
                {
                   { "Enable", settings.IsCameraMaskingTourEnabled },
                   { "Channels", new JArray(settings.CameraMaskingTourList) }
                };
                JToken finalMonitorTour = null;

                // When the device stores MonitorTour as an array, the element replaced is chosen
                // by the same test the getter uses, and the fetched array is modified in place, so
                // other entries keep their positions. For example, [ {}, {"Enable":false} ] has
                // element 1 replaced. [ {} ] has no matching element, so the new object is
                // appended and the array becomes [ {}, new ]. A missing MonitorTour key, or one
                // that is not an array, is written as a single object.
                if (jEventHandler["MonitorTour"] != null && jEventHandler["MonitorTour"].Type == JTokenType.Array && jEventHandler["MonitorTour"] is JArray jMonitorTourArray)
                {
                    bool found = false;
                    for (int i = 0; i < jMonitorTourArray.Count; i++)
                    {
                        var jElem = jMonitorTourArray[i];
                        if (jElem != null && (jElem["Channels"] != null || jElem["Enable"] != null))
                        {
                            jMonitorTourArray[i] = monitorTourObj;
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        jMonitorTourArray.Add(monitorTourObj);
                    }
                    finalMonitorTour = jMonitorTourArray;
                }
                else
                {
                    finalMonitorTour = monitorTourObj;
                }

                // EventHandler is rebuilt from scratch. Fields modelled by IvsSettings come from
                // settings, and Dejitter, LogEnable, MMSEnable, MatrixEnable, MatrixChannels,
                // SnapshotPeriod, SnapshotTimes and VoiceEnable are copied from the fetched
                // handler so the device gets them back. TimeSection is ordered by DayOfWeek so
                // that array position matches the getter's index-to-day cast: a list given as
                // Monday, Sunday is written with Sunday first.
                var eventHandlerObj = new JObject
                {
                    { "TimeSection", JArray.FromObject(settings.CameraMaskingPeriodList.OrderBy(s => s.DayOfWeek).Select(this.ParseScheduleToJson).ToArray()) },
                    { "RecordEnable", settings.IsCameraMaskingChannelRecordingEnabled },
                    { "RecordChannels", new JArray(settings.CameraMaskingRecordingChannelList) },
                    { "RecordLatch", settings.CameraMaskingRecordingDelay },
                    { "AlarmOutEnable", settings.IsCameraMaskingAlarmEnabled },
                    { "AlarmOutChannels", new JArray(settings.CameraMaskingAlarmList) },
                    { "AlarmOutLatch", settings.CameraMaskingAlarmDelay },
                    { "PtzLinkEnable", settings.IsCameraMaskingPtzEnabled },
                    { "PtzLink", this.PtzLinkListToJArray(settings.CameraMaskingPtzControls, false) },
                    { "MonitorTour", finalMonitorTour },
                    { "SnapshotEnable", settings.IsCameraMaskingSnapshotEnabled },
                    { "SnapshotChannels", new JArray(settings.CameraMaskingSnapshotList) },
                    { "TipEnable", settings.IsCameraMaskingShowMessageEnabled },
                    { "MailEnable", settings.IsCameraMaskingSendEmailEnabled },
                    { "MessageEnable", settings.IsCameraMaskingAlarmUploadEnabled },
                    { "BeepEnable", settings.IsCameraMaskingBuzzerEnabled },
                    { "Dejitter", jEventHandler["Dejitter"] }, { "LogEnable", jEventHandler["LogEnable"] },
                    { "MMSEnable", jEventHandler["MMSEnable"] }, { "MatrixEnable", jEventHandler["MatrixEnable"] },
                    { "MatrixChannels", jEventHandler["MatrixChannels"] }, { "SnapshotPeriod", jEventHandler["SnapshotPeriod"] },
                    { "SnapshotTimes", jEventHandler["SnapshotTimes"] },
                    { "VoiceEnable", jEventHandler["VoiceEnable"] }
                };

                // The table sent to the device contains only Enable, EventHandler and Level. No
                // other key from the fetched table is included.
                var jsonSettingObj = new JObject
                {
                    { "Enable", settings.IsCameraMaskingDetectionEnabled },
                    { "EventHandler", eventHandlerObj },
                    { "Level", settings.CameraMaskingSensitivity }
                };
                return this.ConfigManagerSetConfig(channel, "BlindDetect", jsonSettingObj);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, settings);
                return false;
            }
        }
        /// <summary>
        /// Follows the same pattern as the masking getter, but for the "MotionDetect" table, and it
        /// validates with IsValidResultAndTable. It also reads the anti-dither value and the motion
        /// region grid along with the grid's column and row counts.
        /// </summary>
        public ValvoTec.Model.DeviceSettings.IvsSettings GetMotionDetectionSettings(ValvoTec.Model.Devices.Channel channel)
        {
            ValvoTec.Model.DeviceSettings.IvsSettings ivsSettings = new ValvoTec.Model.DeviceSettings.IvsSettings();
            try
            {
                var methodResult = this.ConfigManagerGetConfig(channel, "MotionDetect");
                if (!this.IsValidResultAndTable(methodResult))
                {
                    ivsSettings.IsValid = false;
                    return ivsSettings;
                }
                ivsSettings.IsValid = true;
                var jEventHandler = methodResult["params"]["table"]["EventHandler"];
                ivsSettings.IsMotionDetectionEnabled = methodResult["params"]["table"]["Enable"].Value<bool>();
                ivsSettings.MotionDetectionPeriodList = jEventHandler["TimeSection"] != null ?
                 jEventHandler["TimeSection"].Children().Select((c, i) => this.ParseJsonToSchedule((JArray)c, (System.DayOfWeek)i)).ToList() :
                 new List<ValvoTec.Model.Schedule>();
                ivsSettings.MotionDetectionSensitivity = methodResult["params"]["table"]["Level"].Value<int>();
                // Dejitter is required here: a missing key throws and marks the result invalid.
                ivsSettings.MotionDetectionAntiDither = jEventHandler["Dejitter"].Value<int>();
                // In this layout the table's "Region" is a list of numbers, one per grid row, and
                // IntToBitArray turns each number into that row's bits. They are wrapped in a
                // single MotionRegion with no Id or Name. A MotionDetectWindow key, checked
                // further down, replaces this list.
                ivsSettings.MotionRegion = methodResult["params"]["table"]["Region"] == null ?
                    new List<MotionRegion>() :
                    new List<MotionRegion>()
                    {
                    new MotionRegion()
                    {
                        Region =
                            methodResult["params"]["table"]["Region"].Children()
                            .Select(l => this.IntToBitArray(l.Value<long>())).ToArray()
                    }
                    };
                ivsSettings.IsMotionDetectionChannelRecordingEnabled = jEventHandler["RecordEnable"].Value<bool>();
                ivsSettings.MotionDetectionRecordingChannelList = jEventHandler["RecordChannels"] != null ?
                jEventHandler["RecordChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                ivsSettings.MotionDetectionRecordingDelay = jEventHandler["RecordLatch"].Value<int>();
                ivsSettings.IsMotionDetectionAlarmEnabled = jEventHandler["AlarmOutEnable"].Value<bool>();
                ivsSettings.MotionDetectionAlarmList = jEventHandler["AlarmOutChannels"] != null ?
                jEventHandler["AlarmOutChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                ivsSettings.MotionDetectionAlarmDelay = jEventHandler["AlarmOutLatch"].Value<int>();
                ivsSettings.IsMotionDetectionPtzEnabled = jEventHandler["PtzLinkEnable"].Value<bool>();
                ivsSettings.MotionDetectionPtzControls = jEventHandler["PtzLink"] != null ?
                    JTokenToPtzLinkList(jEventHandler["PtzLink"], channel.Device) :
                    new List<PtzItem>();
                if (jEventHandler["MonitorTour"] != null)
                {
                    JToken jElem = null;
                    if (jEventHandler["MonitorTour"].Type == JTokenType.Array)
                    {
                        for (int i = 0; i < jEventHandler["MonitorTour"].Count(); i++)
                        {
                            var jElemCandidate = jEventHandler["MonitorTour"][i];
                            if (jElemCandidate != null && (jElemCandidate["Channels"] != null || jElemCandidate["Enable"] != null))
                            {
                                jElem = jElemCandidate;
                                break;
                            }
                        }
                        if (jElem == null)
                        {
                            jElem = jEventHandler["MonitorTour"][0];
                        }
                    }
                    else
                    {
                        jElem = jEventHandler["MonitorTour"];
                    }
                    ivsSettings.IsMotionDetectionTourEnabled = jElem["Enable"].Value<bool>();
                    ivsSettings.MotionDetectionTourList = jElem["Channels"] != null ?
                    jElem["Channels"].Children().Select(c => c.Value<int>()).ToList() :
                    new List<int>();
                }
                else
                {
                    ivsSettings.IsMotionDetectionTourEnabled = false;
                    ivsSettings.MotionDetectionTourList = new List<int>();
                }
                ivsSettings.IsMotionDetectionSnapshotEnabled = jEventHandler["SnapshotEnable"].Value<bool>();
                ivsSettings.MotionDetectionSnapshotList = jEventHandler["SnapshotChannels"] != null ?
                jEventHandler["SnapshotChannels"].Children().Select(c => c.Value<int>()).ToList() :
                new List<int>();
                ivsSettings.IsMotionDetectionShowMessageEnabled = jEventHandler["TipEnable"].Value<bool>();
                ivsSettings.IsMotionDetectionSendEmailEnabled = jEventHandler["MailEnable"].Value<bool>();
                ivsSettings.IsMotionDetectionAlarmUploadEnabled = jEventHandler["MessageEnable"].Value<bool>();
                ivsSettings.IsMotionDetectionBuzzerEnabled = jEventHandler["BeepEnable"].Value<bool>();

                // Tables that have MotionDetectWindow describe several windows, each with its own
                // Id, Name, region rows, Sensitive and Threshold values. Here the grid size is not
                // read from the table: columns are fixed at 22, and rows equal the first window's
                // row count capped at 18. For example, 15 rows gives 15 and 24 rows gives 18. An
                // empty window list makes MotionRegion[0] throw, which the catch block handles.
                if (methodResult["params"]["table"]["MotionDetectWindow"] != null)
                {
                    var motionDetectWindow = methodResult["params"]["table"]["MotionDetectWindow"];
                    // Each window's Name is converted to bytes with the platform's default
                    // encoding and those bytes are decoded as UTF-8. Region rows go through the
                    // same IntToBitArray conversion as the single-region layout.
                    ivsSettings.MotionRegion = motionDetectWindow.Select(
                        reg => new MotionRegion
                        {
                            Id = reg["Id"].Value<int>(),
                            Name = Encoding.UTF8.GetString(Encoding.Default.GetBytes(reg["Name"].Value<string>())),
                            Region = reg["Region"].Children().Select(l => this.IntToBitArray(l.Value<long>())).ToArray(),
                            Sensitivity = reg["Sensitive"].Value<int>(),
                            Threshold = reg["Threshold"].Value<int>()
                        }
                        ).ToList();
                    ivsSettings.MotionRegionColumns = 22;
                    var rows = ivsSettings.MotionRegion[0].Region.Length;
                    ivsSettings.MotionRegionRows = rows < 18 ? rows : 18;
                }
                else
                {
                    // Without MotionDetectWindow, both grid dimensions come from the table's Col
                    // and Row keys. Either key missing throws and marks the result invalid.
                    ivsSettings.MotionRegionColumns = methodResult["params"]["table"]["Col"].Value<int>();
                    ivsSettings.MotionRegionRows = methodResult["params"]["table"]["Row"].Value<int>();
                }
            }
            catch (Exception ex)
            {
                // Handled the same way as in the masking getter: the exception is logged with the
                // partial settings, and the object is returned with IsValid false.
                logger.HandleDeviceSettingsException(ex, channel, ivsSettings);
                ivsSettings.IsValid = false;
            }
            return ivsSettings;
        }
    }
}
