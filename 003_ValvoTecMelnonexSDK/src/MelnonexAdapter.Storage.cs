/*
 * Reads and writes four device abnormality alarm configurations: StorageNotExist, StorageLowSpace,
 * StorageFailure and NetAbort. Each maps to its own group of fields on one shared
 * AbnormalitySettings object, and StorageNotExist is only written here. Each getter fetches a
 * named config through ConfigManagerGetConfig and checks it with IsValidResult. It then reads the
 * Enable flag, plus LowerLimit for low space, from params.table, and reads the alarm actions from
 * table.EventHandler. Each setter rebuilds that same table shape from scratch, fills the keys the
 * settings model does not carry with fixed values, and passes it to ConfigManagerSetConfig under
 * the same name. Getters report failure through settings.IsValid and setters through a false
 * return, and both send exceptions to logger.HandleDeviceSettingsException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Writes the StorageNotExist alarm from the Storage fields of settings. Only detection,
        /// alarm output channels, latch, buzzer, email, upload and on-screen tip come from
        /// settings. Every other EventHandler key is overwritten with the fixed values below, so
        /// whatever the device held for them is replaced. Returns ConfigManagerSetConfig's result,
        /// or false after logging if building or sending throws.
        /// </summary>
        public bool SetStorageNonexistentSettings(Device device, AbnormalitySettings settings)
        {
            try
            {
                // configData mirrors the params.table object that the getters read, with Enable at
                // the top level and the alarm actions nested under EventHandler.
                JObject configData = new JObject();
                configData.Add("Enable", settings.IsStorageDetectionEnabled);

                JObject eventHandler = new JObject();
                // The channel list is expanded into a JSON array of ints; for example, a
                // StorageAlarmList holding 1 and 3 is sent as [1, 3].
                eventHandler.Add("AlarmOutChannels", new JArray(settings.StorageAlarmList));
                eventHandler.Add("AlarmOutEnable", settings.IsStorageAlarmEnabled);
                // AlarmOutLatch carries the alarm delay, and the getters read it back into their
                // matching AlarmDelay field.
                eventHandler.Add("AlarmOutLatch", settings.StorageAlarmDelay);
                eventHandler.Add("BeepEnable", settings.IsStorageBuzzerEnabled);
                // Dejitter is always sent as 5, and AbnormalitySettings has no field for it.
                eventHandler.Add("Dejitter", 5);
                eventHandler.Add("LogEnable", false);
                eventHandler.Add("MMSEnable", false);
                eventHandler.Add("MailEnable", settings.IsStorageSendEmailEnabled);
                eventHandler.Add("MatrixEnable", false);
                eventHandler.Add("MessageEnable", settings.IsStorageAlarmUploadEnabled);
                JArray monitorList = new JArray();
                JObject mEntity = new JObject();
                // new JArray(0) holds one element, so Channels is [0], not an empty array;
                // RecordChannels and SnapshotChannels below get the same [0].
                mEntity.Add("Channels",new JArray(0));
                mEntity.Add("Enable",false);
                monitorList.Add(mEntity);
                eventHandler.Add("MonitorTour", monitorList);
                // PtzLink is filled from eight copies of the ["None", 0] pair, and PTZ linking is
                // sent disabled.
                JArray  tempPtzArr= new JArray(new object[] {"None",0});
                JArray ptzArr = new JArray(new JArray(new object[] { tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr }));
                eventHandler.Add("PtzLink", ptzArr);
                eventHandler.Add("PtzLinkEnable", false);
                eventHandler.Add("RecordChannels", new JArray(0));
                eventHandler.Add("RecordEnable", false);
                // Recording is sent disabled with a fixed latch of 10; only SetNetAbortSettings
                // takes these three keys from settings.
                eventHandler.Add("RecordLatch", 10);
                eventHandler.Add("SnapshotChannels", new JArray(0));
                eventHandler.Add("SnapshotEnable", false);
                eventHandler.Add("SnapshotPeriod", null);
                eventHandler.Add("SnapshotTimes", null);
                eventHandler.Add("TimeSection", null);
                // TipEnable is fed from the show-message flag, the same key the getters read it
                // from.
                eventHandler.Add("TipEnable", settings.IsStorageShowMessageEnabled);
                eventHandler.Add("VoiceEnable", false);

                configData.Add("EventHandler", eventHandler);

                // The config name must match the one its counterpart reads, since the device keys
                // each alarm by this string.
                return ConfigManagerSetConfig(device, "StorageNotExist", configData);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Reads StorageLowSpace into the Space fields and MinimumFreeSpace of a new
        /// AbnormalitySettings. An invalid result returns the settings with IsValid false and every
        /// other field at its default. IsValid is set true before parsing, so a read that throws
        /// midway still ends with IsValid false, but fields assigned before the throw keep their
        /// values.
        /// </summary>
        public AbnormalitySettings GetStorageLowSpaceSettings(Device device)
        {
            var settings = new AbnormalitySettings();

            try
            {
                JObject ret = ConfigManagerGetConfig(device, "StorageLowSpace");
                if (!IsValidResult(ret))
                {
                    settings.IsValid = false;
                    return settings;
                }
                settings.IsValid = true;
                // params.table holds Enable and LowerLimit, while the action flags sit one level
                // down in EventHandler. If params or table is absent, the indexer chain throws and
                // the catch marks the result invalid.
                JToken table = ret["params"]["table"];
                JToken eventHandler = ret["params"]["table"]["EventHandler"];
                settings.IsSpaceDetectionEnabled = table["Enable"].Value<bool>();
                // LowerLimit is the threshold that SetStorageLowSpaceSettings writes from
                // MinimumFreeSpace, so a LowerLimit of 10 read here goes back out as 10 on the
                // next save.
                settings.MinimumFreeSpace = table["LowerLimit"].Value<int>();
                settings.IsSpaceAlarmEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
                // AlarmOutChannels may be an array, a single number, JSON null or absent. An array
                // [1, 3] gives a list of 1 and 3, and a bare 2 gives a one-item list of 2. JSON
                // null leaves SpaceAlarmList as the new settings object holds it, and a missing
                // key sets it to null.
                if (eventHandler["AlarmOutChannels"] != null)
                {
                    if (eventHandler["AlarmOutChannels"] is JArray)
                    {
                        settings.SpaceAlarmList = eventHandler["AlarmOutChannels"].Values<int>().ToList();
                    }
                    else if (eventHandler["AlarmOutChannels"].Type != JTokenType.Null)
                    {
                        settings.SpaceAlarmList = new List<int>() { eventHandler["AlarmOutChannels"].Value<int>() };
                    }
                }
                else
                {
                    settings.SpaceAlarmList = null;
                }
                // Each remaining read throws if its key is missing or its value cannot convert,
                // which sends control to the catch.
                settings.SpaceAlarmDelay = eventHandler["AlarmOutLatch"].Value<int>();
                settings.IsSpaceShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();
                settings.IsSpaceSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();
                settings.IsSpaceAlarmUploadEnabled = eventHandler["MessageEnable"].Value<bool>();
                settings.IsSpaceBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
            }
            catch (Exception ex)
            {
                // The handler receives the settings as far as they were filled before the throw;
                // only afterwards is IsValid cleared.
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Builds the same EventHandler payload as SetStorageNonexistentSettings, but from the
        /// Space fields, and sends it under StorageLowSpace.
        /// </summary>
        public bool SetStorageLowSpaceSettings(Device device, AbnormalitySettings settings)
        {
            try
            {
                JObject configData = new JObject();
                configData.Add("Enable", settings.IsSpaceDetectionEnabled);
                JObject eventHandler = new JObject();
                eventHandler.Add("AlarmOutChannels", new JArray(settings.SpaceAlarmList));
                eventHandler.Add("AlarmOutEnable", settings.IsSpaceAlarmEnabled);
                eventHandler.Add("AlarmOutLatch", settings.SpaceAlarmDelay);
                eventHandler.Add("BeepEnable", settings.IsSpaceBuzzerEnabled);
                eventHandler.Add("Dejitter", 5);
                eventHandler.Add("LogEnable", false);
                eventHandler.Add("MMSEnable", false);
                eventHandler.Add("MailEnable", settings.IsSpaceSendEmailEnabled);
                eventHandler.Add("MatrixEnable", false);
                eventHandler.Add("MessageEnable", settings.IsSpaceAlarmUploadEnabled);
                JArray monitorList = new JArray();
                JObject mEntity = new JObject();
                mEntity.Add("Channels", new JArray(0));
                mEntity.Add("Enable", false);
                monitorList.Add(mEntity);
                eventHandler.Add("MonitorTour", monitorList);
                JArray tempPtzArr = new JArray(new object[] {"None",0});
                JArray ptzArr = new JArray(new JArray(new object[] { tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr }));
                eventHandler.Add("PtzLink", ptzArr);
                eventHandler.Add("PtzLinkEnable", false);
                eventHandler.Add("RecordChannels", new JArray(0));
                eventHandler.Add("RecordEnable", false);
                eventHandler.Add("RecordLatch", 10);
                eventHandler.Add("SnapshotChannels", new JArray(0));
                eventHandler.Add("SnapshotEnable", false);
                eventHandler.Add("SnapshotPeriod", null);
                eventHandler.Add("SnapshotTimes", null);
                eventHandler.Add("TimeSection", null);
                eventHandler.Add("TipEnable", settings.IsSpaceShowMessageEnabled);
                eventHandler.Add("VoiceEnable", false);
                configData.Add("EventHandler", eventHandler);
                // LowerLimit sits beside Enable rather than inside EventHandler, matching where
                // GetStorageLowSpaceSettings reads it.
                configData.Add("LowerLimit", settings.MinimumFreeSpace);
                return ConfigManagerSetConfig(device, "StorageLowSpace", configData);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Reads StorageFailure into the DeviceError fields, following the same validity rules as
        /// GetStorageLowSpaceSettings; this config has no LowerLimit to read.
        /// </summary>
        public AbnormalitySettings GetStorageFailureSettings(Device device)
        {
            var settings = new AbnormalitySettings();

            try
            {
                JObject ret = ConfigManagerGetConfig(device, "StorageFailure");
                if (!IsValidResult(ret))
                {
                    settings.IsValid = false;
                    return settings;
                }
                settings.IsValid = true;
                JToken table = ret["params"]["table"];
                JToken eventHandler = ret["params"]["table"]["EventHandler"];
                settings.IsDeviceErrorDetectionEnabled = table["Enable"].Value<bool>();
                settings.IsDeviceErrorAlarmEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
                // A missing key and JSON null are treated alike here: both leave
                // DeviceErrorAlarmList as the new settings object holds it. The low-space and
                // NetAbort getters instead set their list to null when the key is missing.
                if (eventHandler["AlarmOutChannels"] != null && eventHandler["AlarmOutChannels"].Type != JTokenType.Null)
                {
                    // An array becomes the full list, and any other non-null token is read as one
                    // channel; for example, a bare 4 gives a list holding just 4.
                    settings.DeviceErrorAlarmList = eventHandler["AlarmOutChannels"] is JArray
                        ? eventHandler["AlarmOutChannels"].Values<int>().ToList()
                        : new List<int>() { eventHandler["AlarmOutChannels"].Value<int>() };
                }
                settings.DeviceErrorAlarmDelay = eventHandler["AlarmOutLatch"].Value<int>();
                settings.IsDeviceErrorShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();
                settings.IsDeviceErrorSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();
                settings.IsDeviceErrorAlarmUploadEnabled = eventHandler["MessageEnable"].Value<bool>();
                settings.IsDeviceErrorBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Writes StorageFailure from the DeviceError fields, with the same fixed defaults for
        /// every key that settings does not carry.
        /// </summary>
        public bool SetStorageFailureSettings(Device device, AbnormalitySettings settings)
        {
            try
            {
                JObject configData = new JObject();
                configData.Add("Enable", settings.IsDeviceErrorDetectionEnabled);
                JObject eventHandler = new JObject();
                eventHandler.Add("AlarmOutChannels", new JArray(settings.DeviceErrorAlarmList));
                eventHandler.Add("AlarmOutEnable", settings.IsDeviceErrorAlarmEnabled);
                eventHandler.Add("AlarmOutLatch", settings.DeviceErrorAlarmDelay);
                eventHandler.Add("BeepEnable", settings.IsDeviceErrorBuzzerEnabled);
                eventHandler.Add("Dejitter", 5);
                eventHandler.Add("LogEnable", false);
                eventHandler.Add("MMSEnable", false);
                eventHandler.Add("MailEnable", settings.IsDeviceErrorSendEmailEnabled);
                eventHandler.Add("MatrixEnable", false);
                eventHandler.Add("MessageEnable", settings.IsDeviceErrorAlarmUploadEnabled);
                JArray monitorList = new JArray();
                JObject mEntity = new JObject();
                mEntity.Add("Channels", new JArray(0));
                mEntity.Add("Enable", false);
                monitorList.Add(mEntity);
                eventHandler.Add("MonitorTour", monitorList);
                JArray tempPtzArr = new JArray(new object[] {"None",0});
                JArray ptzArr = new JArray(new JArray(new object[] { tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr }));
                eventHandler.Add("PtzLink", ptzArr);
                eventHandler.Add("PtzLinkEnable", false);
                eventHandler.Add("RecordChannels", new JArray(0));
                eventHandler.Add("RecordEnable", false);
                eventHandler.Add("RecordLatch", 10);
                eventHandler.Add("SnapshotChannels", new JArray(0));
                eventHandler.Add("SnapshotEnable", false);
                eventHandler.Add("SnapshotPeriod", null);
                eventHandler.Add("SnapshotTimes", null);
                eventHandler.Add("TimeSection", null);
                eventHandler.Add("TipEnable", settings.IsDeviceErrorShowMessageEnabled);
                eventHandler.Add("VoiceEnable", false);
                configData.Add("EventHandler", eventHandler);

                // Returns whatever ConfigManagerSetConfig reports, and nothing is read back to
                // confirm the device took the values.
                return ConfigManagerSetConfig(device, "StorageFailure", configData);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Reads NetAbort into the Offline fields. Besides the alarm output, this config's
        /// recording action (RecordEnable, RecordChannels, RecordLatch) is mapped to
        /// IsOfflineChannelEnabled, OfflineChannelList and OfflineChannelDelay.
        /// </summary>
        public AbnormalitySettings GetNetAbortSettings(Device device)
        {
            var settings = new AbnormalitySettings();

            try
            {
                JObject ret = ConfigManagerGetConfig(device, "NetAbort");
                if (!IsValidResult(ret))
                {
                    settings.IsValid = false;
                    return settings;
                }
                settings.IsValid = true;
                JToken table = ret["params"]["table"];
                JToken eventHandler = ret["params"]["table"]["EventHandler"];
                settings.IsOfflineDetectionEnabled = table["Enable"].Value<bool>();
                settings.IsOfflineChannelEnabled = eventHandler["RecordEnable"].Value<bool>();
                // RecordChannels has no missing or null guard. An array becomes the list, and
                // anything else goes through Value<int>, so a bare 5 yields a list of 5, while a
                // missing key throws and marks the settings invalid.
                if (eventHandler["RecordChannels"] is JArray)
                {
                    settings.OfflineChannelList = eventHandler["RecordChannels"].Values<int>().ToList();
                }
                else
                {
                    settings.OfflineChannelList = new List<int>() { eventHandler["RecordChannels"].Value<int>() };
                }
                // RecordLatch is the recording delay that SetNetAbortSettings writes back from
                // OfflineChannelDelay.
                settings.OfflineChannelDelay = eventHandler["RecordLatch"].Value<int>();
                settings.IsOfflineAlarmEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
                // Applies the same array, scalar, null and missing rules as the low-space getter,
                // writing OfflineAlarmList.
                if (eventHandler["AlarmOutChannels"] != null)
                {
                    if (eventHandler["AlarmOutChannels"] is JArray)
                    {
                        settings.OfflineAlarmList = eventHandler["AlarmOutChannels"].Values<int>().ToList();
                    }
                    else if(eventHandler["AlarmOutChannels"].Type != JTokenType.Null)
                    {
                        settings.OfflineAlarmList = new List<int>() { eventHandler["AlarmOutChannels"].Value<int>() };
                    }
                }
                else
                {
                    settings.OfflineAlarmList = null;
                }
                settings.OfflineAlarmDelay = eventHandler["AlarmOutLatch"].Value<int>();
                settings.IsOfflineShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();
                settings.IsOfflineSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();
                // No alarm-upload flag is read here, because SetNetAbortSettings sends
                // MessageEnable as true whatever settings holds.
                settings.IsOfflineBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Writes NetAbort from the Offline fields. Unlike the storage setters, the recording
        /// action comes from settings rather than fixed values, and MessageEnable is always sent as
        /// true.
        /// </summary>
        public bool SetNetAbortSettings(Device device, AbnormalitySettings settings)
        {
            try
            {
                JObject configData = new JObject();
                configData.Add("Enable", settings.IsOfflineDetectionEnabled);
                JObject eventHandler = new JObject();
                eventHandler.Add("AlarmOutChannels", new JArray(settings.OfflineAlarmList));
                eventHandler.Add("AlarmOutEnable", settings.IsOfflineAlarmEnabled);
                eventHandler.Add("AlarmOutLatch", settings.OfflineAlarmDelay);
                eventHandler.Add("BeepEnable", settings.IsOfflineBuzzerEnabled);
                eventHandler.Add("Dejitter", 5);
                eventHandler.Add("LogEnable", false);
                eventHandler.Add("MMSEnable", false);
                eventHandler.Add("MailEnable", settings.IsOfflineSendEmailEnabled);
                eventHandler.Add("MatrixEnable", false);
                eventHandler.Add("MessageEnable", true);
                JArray monitorList = new JArray();
                JObject mEntity = new JObject();
                mEntity.Add("Channels", new JArray(0));
                mEntity.Add("Enable", false);
                monitorList.Add(mEntity);
                eventHandler.Add("MonitorTour", monitorList);
                JArray tempPtzArr = new JArray(new object[] { "None", 0 });
                JArray ptzArr = new JArray(new JArray(new object[] { tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr, tempPtzArr }));
                eventHandler.Add("PtzLink", ptzArr);
                eventHandler.Add("PtzLinkEnable", false);
                // OfflineChannelList is expanded into an int array, the form GetNetAbortSettings
                // reads back into the same list; for example, channels 0 and 2 go out as [0, 2].
                eventHandler.Add("RecordChannels", new JArray(settings.OfflineChannelList));
                eventHandler.Add("RecordEnable", settings.IsOfflineChannelEnabled);
                eventHandler.Add("RecordLatch", settings.OfflineChannelDelay);
                eventHandler.Add("SnapshotChannels", new JArray(0));
                eventHandler.Add("SnapshotEnable", false);
                eventHandler.Add("SnapshotPeriod", null);
                eventHandler.Add("SnapshotTimes", null);
                eventHandler.Add("TimeSection", null);
                eventHandler.Add("TipEnable", settings.IsOfflineShowMessageEnabled);
                eventHandler.Add("VoiceEnable", false);
                configData.Add("EventHandler", eventHandler);
                configData.Add("LowerLimit", settings.MinimumFreeSpace);
                // Returns ConfigManagerSetConfig's result, and any exception while building or
                // sending is logged and gives false.
                return ConfigManagerSetConfig(device, "NetAbort", configData);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }
    }
}
