/*
 * Reads and writes a device's IP-conflict alarm handling, per-channel recording schedule and mode,
 * local and FTP remote storage, disk state and user accounts through the native SDK. Most getters
 * fetch a named config with ConfigManagerGetConfig, check IsValidResult, map fields from
 * params.table into a settings object and set IsValid; any exception is logged and turns IsValid
 * false. Setters read the current config first, build a JObject holding only the fields they
 * manage, pass it through AddMissingParams with the device's current table, and send the result
 * with ConfigManagerSetConfig. When two configs are written, both writes run and the method
 * returns their AND. Account reading instead uses the login handle from deviceSDKIdMap and
 * connects first when none exists.
 */
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnonexSDK;


public partial class MelnonexAdapter : ICameraSDK
{
    #region Device Settings

    #region Abnormality

    /// <summary>
    /// Every field is read straight from the IPConflict table and its EventHandler, so any
    /// exception while reading or mapping leaves the result with IsValid false rather than partly
    /// filled.
    /// </summary>
    public AbnormalitySettings GetIpConflictSettings(Device device)
    {
        AbnormalitySettings result = new AbnormalitySettings();
        try
        {
            JObject jsonConfig = ConfigManagerGetConfig(device, "IPConflict");

            if (!IsValidResult(jsonConfig))
            {
                result.IsValid = false;
                return result;
            }

            result.IsValid = true;

            JToken table = jsonConfig["params"]["table"];
            JToken eventHandler = jsonConfig["params"]["table"]["EventHandler"];

            result.IsIpConflictDetectionEnabled = table["Enable"].Value<bool>();

            result.IsIpConflictChannelEnabled = eventHandler["RecordEnable"].Value<bool>();
            // The device may report RecordChannels either as an array or as a single number; a
            // scalar 3 becomes the one-element list [3].
            if (eventHandler["RecordChannels"] is JArray)
            {
                result.IpConflictChannelList = eventHandler["RecordChannels"].Values<int>().ToList();
            }
            else
            {
                result.IpConflictChannelList = [eventHandler["RecordChannels"].Value<int>()];
            }

            result.IpConflictChannelDelay = eventHandler["RecordLatch"].Value<int>();

            result.IsIpConflictAlarmEnabled = eventHandler["AlarmOutEnable"].Value<bool>();
            // An absent or empty AlarmOutChannels maps to null instead of an empty list. The
            // setter writes null back as [], so [] round-trips as [] to null to [].
            if (eventHandler["AlarmOutChannels"] == null || !eventHandler["AlarmOutChannels"].HasValues)
            {
                result.IpConflictAlarmList = null;
            }
            else
            {
                result.IpConflictAlarmList = eventHandler["AlarmOutChannels"].Values<int>().ToList();
            }

            result.IpConflictAlarmDelay = eventHandler["AlarmOutLatch"].Value<int>();

            result.IsIpConflictShowMessageEnabled = eventHandler["TipEnable"].Value<bool>();

            result.IsIpConflictSendEmailEnabled = eventHandler["MailEnable"].Value<bool>();

            result.IsIpConflictBuzzerEnabled = eventHandler["BeepEnable"].Value<bool>();
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, result);
            result.IsValid = false;
        }

        return result;
    }

    public bool SetIpConflictSettings(Device device, AbnormalitySettings settings)
    {
        try
        {
            JObject jsonConfig = ConfigManagerGetConfig(device, "IPConflict");

            if (!IsValidResult(jsonConfig))
            {
                return false;
            }

            // Only Enable sits at the table level; EventHandler is attached after it has been
            // merged below.
            JObject jsonTable = new JObject
            {
                { "Enable", settings.IsIpConflictDetectionEnabled }
            };

            JObject eventHandler = new();

            // A null alarm list is sent as an empty array, mirroring how the getter reads an empty
            // one.
            if (settings.IpConflictAlarmList == null)
            {
                eventHandler.Add("AlarmOutChannels", new JArray());
            }
            else
            {
                eventHandler.Add("AlarmOutChannels", new JArray(settings.IpConflictAlarmList));
            }
            eventHandler.Add("AlarmOutEnable", settings.IsIpConflictAlarmEnabled);
            eventHandler.Add("AlarmOutLatch", settings.IpConflictAlarmDelay);
            eventHandler.Add("BeepEnable", settings.IsIpConflictBuzzerEnabled);
            eventHandler.Add("MailEnable", settings.IsIpConflictSendEmailEnabled);
            eventHandler.Add("RecordChannels", new JArray(settings.IpConflictChannelList));
            eventHandler.Add("RecordEnable", settings.IsIpConflictChannelEnabled);
            eventHandler.Add("RecordLatch", settings.IpConflictChannelDelay);
            eventHandler.Add("TipEnable", settings.IsIpConflictShowMessageEnabled);

            // The config read above is used only here: the device's current EventHandler goes to
            // AddMissingParams together with the new object, and what it returns is what gets
            // sent.
            eventHandler = AddMissingParams(jsonConfig["params"]["table"]["EventHandler"], eventHandler);
            jsonTable.Add("EventHandler", eventHandler);

            // Only the rebuilt table is sent, not the whole response that was read.
            return ConfigManagerSetConfig(device, "IPConflict", jsonTable);
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, settings);
            return false;
        }
    }

    #endregion

    #region Recording

    /// <summary>
    /// TimeSection holds one array per day, and the index is cast to DayOfWeek, so entry 0 is
    /// Sunday, 1 is Monday, up to 6 for Saturday. A missing TimeSection yields an empty list. An
    /// element that is not an array fails the cast, and the result becomes invalid.
    /// </summary>
    public RecordingSettings GetRecordingPlanSettings(Channel channel)
    {
        RecordingSettings result = new();
        try
        {
            JObject jsonConfig = ConfigManagerGetConfig(channel, "Record");

            if (!IsValidResult(jsonConfig))
            {
                result.IsValid = false;
                return result;
            }

            result.IsValid = true;

            JToken table = jsonConfig["params"]["table"];
            result.RecordingSchedules = table["TimeSection"] != null ? table["TimeSection"].Children().Select((JToken c, int i) => ParseJsonToRecordingSchedule((JArray)c, (DayOfWeek)i)).ToList() : [];
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, channel, result);
            result.IsValid = false;
        }

        return result;
    }

    public bool SetRecordingPlanSettings(Channel channel, RecordingSettings settings)
    {
        try
        {
            JObject jsonConfig = ConfigManagerGetConfig(channel, "Record");

            if (!IsValidResult(jsonConfig))
            {
                return false;
            }

            JObject record = new();

            JArray timeSection = new();
            // List position becomes the TimeSection index, so the order of RecordingSchedules
            // decides the day, matching the getter's index-to-DayOfWeek mapping.
            foreach (List<Schedule> schedule in settings.RecordingSchedules)
            {
                timeSection.Add(ParseRecordingScheduleToJson(schedule));
            }
            record["TimeSection"] = timeSection;

            // The new TimeSection is combined with the rest of the current Record table before
            // writing.
            record = AddMissingParams(jsonConfig["params"]["table"], record);

            return ConfigManagerSetConfig(channel, "Record", record);
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, channel, settings);
            return false;
        }
    }

    /// <summary>
    /// Values come from two separate configs, Record and RecordMode, and both must pass
    /// IsValidResult or nothing is mapped.
    /// </summary>
    public RecordingSettings GetRecordingControlSettings(Channel channel)
    {
        RecordingSettings result = new();
        try
        {
            JObject jsonConfig = ConfigManagerGetConfig(channel, "Record");
            JObject modeConfig = ConfigManagerGetConfig(channel, "RecordMode");

            if (!IsValidResult(jsonConfig) || !IsValidResult(modeConfig))
            {
                result.IsValid = false;
                return result;
            }

            result.IsValid = true;

            JToken tableRecord = jsonConfig["params"]["table"];
            JToken tableMode = modeConfig["params"]["table"];

            // A device without PreRecord reports a pre-recording time of 100.
            result.PreRecordingTime = tableRecord["PreRecord"] != null ? tableRecord["PreRecord"].Value<int>() : 100;

            int recordingType = tableMode["Mode"].Value<int>();
            // Undefined Mode numbers fall back to Manual; for example, a Mode of 99 that
            // RecordingType does not define is reported as Manual.
            result.MainStreamRecordingType = Enum.IsDefined(typeof(RecordingType), recordingType) ? (RecordingType)recordingType : RecordingType.Manual;
            // ModeExtra1 is cast without an IsDefined check, so any number is kept as is; an
            // absent key gives null.
            result.ExtraStreamRecordingType = tableMode["ModeExtra1"] != null ? (RecordingType?)tableMode["ModeExtra1"].Value<int>() : null;
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, channel, result);
            result.IsValid = false;
        }

        return result;
    }

    public bool SetRecordingControlSettings(Channel channel, RecordingSettings settings)
    {
        try
        {
            JObject jsonConfigRecord = ConfigManagerGetConfig(channel, "Record");
            JObject jsonConfigMode = ConfigManagerGetConfig(channel, "RecordMode");

            if (!IsValidResult(jsonConfigRecord) || !IsValidResult(jsonConfigMode))
            {
                return false;
            }

            JObject record = new()
            {
                ["PreRecord"] = settings.PreRecordingTime
            };
            record = AddMissingParams(jsonConfigRecord["params"]["table"], record);

            JObject mode = new()
            {
                ["Mode"] = (int)settings.MainStreamRecordingType
            };
            // A null extra-stream type leaves ModeExtra1 out of the new object entirely.
            if (settings.ExtraStreamRecordingType != null)
            {
                mode["ModeExtra1"] = (int)settings.ExtraStreamRecordingType;
            }
            mode = AddMissingParams(jsonConfigMode["params"]["table"], mode);

            // Both writes always run, so Record can be changed even when the RecordMode write
            // fails; true only when both succeed.
            bool result1 = ConfigManagerSetConfig(channel, "Record", record);
            bool result2 = ConfigManagerSetConfig(channel, "RecordMode", mode);
            return result1 && result2;
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, channel, settings);
            return false;
        }
    }

    #endregion

    #region Disk

    /// <summary>
    /// The disk list comes from QueryDiskInfo, not from a named config. A failure there is caught
    /// and leaves IsValid false.
    /// </summary>
    public DiskManagementSettings GetLocalDiskSettings(Device device)
    {
        DiskManagementSettings result = new();
        try
        {
            List<DiskInfo> disksInfo = QueryDiskInfo(device);

            result.IsValid = true;
            result.DiskInfoList = disksInfo.ToList();
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, result);
            result.IsValid = false;
        }

        return result;
    }

    /// <summary>
    /// Remote storage is read from the FTP entry of the NAS table plus the first entry of
    /// RemoteStorageLimit.
    /// </summary>
    public DiskManagementSettings GetRemoteDiskSettings(Device device)
    {
        DiskManagementSettings result = new();
        try
        {
            JObject nasConfig = ConfigManagerGetConfig(device, "NAS");
            JObject fileConfig = ConfigManagerGetConfig(device, "RemoteStorageLimit");

            // Count == 0 means the returned object has no properties at all. fileConfig is only
            // checked for null, not with IsValidResult.
            if (!IsValidResult(nasConfig) || nasConfig.Count == 0 || fileConfig == null)
            {
                result.IsValid = false;
                return result;
            }

            JToken tableNas = null;

            // The loop never breaks, so when several entries use FTP the last one is the one
            // reported.
            for (int i = 0; i < nasConfig["params"]["table"].Count(); i++)
            {
                JToken table = nasConfig["params"]["table"][i];
                if (table != null && table["Protocol"] != null && table["Protocol"].Value<string>() == "FTP")
                {
                    tableNas = table;
                }
            }

            if (tableNas == null)
            {
                result.IsValid = false;
                return result;
            }

            result.IsValid = true;

            result.RemoteStorageActive = tableNas["Enable"].Value<bool>();
            result.IpAddress = tableNas["Address"].Value<string>();
            result.Port = tableNas["Port"].Value<int>();
            result.User = tableNas["UserName"].Value<string>();
            result.Password = tableNas["Password"].Value<string>();
            // Anonymous login is inferred solely from the user name "anonymity". A null UserName
            // throws on Equals and makes the whole result invalid.
            result.IsAnonymousLogin = tableNas["UserName"].Value<string>().Equals("anonymity");
            result.RemotePath = tableNas["Directory"].Value<string>();

            // Only the first RemoteStorageLimit entry is used for file size, interval and
            // schedules.
            JToken tableFile = fileConfig["params"]["table"][0];
            result.FileSize = tableFile["FileLength"].Value<int>();
            result.UploadInterval = tableFile["Interval"].Value<int>();
            result.RecordingSchedules = JTokenToRemoteSchedule(tableFile["Channels"]);
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, result);
            result.IsValid = false;
        }

        return result;
    }

    public bool SetRemoteDiskSettings(Device device, DiskManagementSettings settings)
    {
        try
        {
            JObject nasConfig = ConfigManagerGetConfig(device, "NAS");
            JObject fileConfig = ConfigManagerGetConfig(device, "RemoteStorageLimit");

            // Only null and empty are checked here, not IsValidResult as in the getter.
            if (nasConfig == null || nasConfig.Count == 0 || fileConfig == null)
            {
                return false;
            }

            JObject newNasConfig = new()
            {
                { "Enable", settings.RemoteStorageActive },
                { "Address", settings.IpAddress },
                { "Port", settings.Port },
                { "UserName", settings.User},
                { "Password", settings.Password},
                { "Directory", settings.RemotePath },
            };

            JToken tableNas = nasConfig["params"]["table"];
            bool nasConfigFlag = false;
            // Unlike the getter, every FTP entry is replaced, not just the last. The array inside
            // nasConfig is modified in place.
            for (int i = 0; i < tableNas.Count(); i++)
            {
                JToken table = tableNas[i];
                if (table != null && table["Protocol"] != null && table["Protocol"].Value<string>() == "FTP")
                {
                    // Each FTP entry is rebuilt from the new values, with AddMissingParams given
                    // the entry's current contents.
                    tableNas[i] = AddMissingParams(table, newNasConfig);
                    nasConfigFlag = true;
                }
            }

            // Without an FTP entry, nothing is written and the call fails before either config is
            // touched.
            if (!nasConfigFlag)
            {
                return false;
            }

            // The whole table array is sent, so entries for other protocols go back as they were
            // read.
            bool result1 = ConfigManagerSetConfig(device, "NAS", tableNas);

            JObject fileConfigTable = new()
            {
                { "FileLength", settings.FileSize },
                { "Interval", settings.UploadInterval },
                { "Channels", RemoteScheduleToJArray(settings.RecordingSchedules) },
            };
            // The limit settings are merged with the first current entry only and sent as a single
            // object, not an array.
            fileConfigTable = AddMissingParams(fileConfig["params"]["table"][0], fileConfigTable);

            // The NAS write has already happened, so it stays applied even when this second write
            // fails.
            bool result2 = ConfigManagerSetConfig(device, "RemoteStorageLimit", fileConfigTable);

            return result1 && result2;
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, settings);
            return false;
        }
    }

    /// <summary>
    /// FormatDisk, SetDiskReadWriteMode and SetDiskReadOnlyMode differ only in the code passed to
    /// ControlDisk: 0, 1 or 2.
    /// </summary>
    public bool FormatDisk(Device device, int diskNumber)
    {
        return ControlDisk(device, 0, diskNumber);
    }

    public bool SetDiskReadWriteMode(Device device, int diskNumber)
    {
        return ControlDisk(device, 1, diskNumber);
    }

    public bool SetDiskReadOnlyMode(Device device, int diskNumber)
    {
        return ControlDisk(device, 2, diskNumber);
    }

    #endregion

    #region User

    /// <summary>
    /// CurrentDeviceUser is filled before any call to the device. IsValid becomes true only once
    /// QueryUserInfoNew succeeds; then rights are parsed first, because groups and users are linked
    /// to them by Id, and groups are parsed before users for the same reason.
    /// </summary>
    public AccountSettings GetDeviceAccountSettings(Device device)
    {
        AccountSettings accountSettings = new();
        try
        {
            accountSettings.CurrentDeviceUser = device.UserName;

            // Ensure the device is connected
            if (!deviceSDKIdMap.ContainsKey(device.Id))
            {
                // Task.WaitAll blocks the calling thread until the connection attempt finishes;
                // the map is checked again right after.
                Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, fireEvent: true));
            }

            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr hLogin))
            {
                USER_MANAGE_INFO_NEW userManageInfoNew = NewUserManageInfoNew();
                if (QueryUserInfoNew(hLogin, ref userManageInfoNew))
                {
                    accountSettings.IsValid = true;

                    // --PERMISSION TYPE PARSE--
                    foreach (var r in userManageInfoNew.rightList)
                    {
                        PermissionType permissionType = new();
                        permissionType.Id = (int)r.dwID;
                        // Rights with Id 0 are skipped, so they can never be attached to a group
                        // or user.
                        if (permissionType.Id == 0)
                        {
                            continue;
                        }

                        // The name is a byte buffer, decoded with Encoding.Default, and its
                        // trailing NUL padding is removed.
                        permissionType.Name = System.Text.Encoding.Default.GetString(r.name).TrimEnd('\0');
                        accountSettings.PermissionList.Add(permissionType);
                    }

                    // --GROUP INFO PARSE--
                    foreach (var userGroupInfo in userManageInfoNew.groupList)
                    {
                        GroupInfo groupInfo = new();
                        groupInfo.Id = (int)userGroupInfo.dwID;
                        // A group with Id 0 is kept only when it is named admin.
                        if (groupInfo.Id == 0 && userGroupInfo.name.TrimEnd('\0') != "admin")
                        {
                            continue;
                        }

                        groupInfo.Description = userGroupInfo.memo.TrimEnd('\0');
                        groupInfo.GroupName = userGroupInfo.name.TrimEnd('\0');
                        // A group's permissions are the already parsed rights whose Id appears in
                        // its rights array.
                        groupInfo.PermissionList = accountSettings.PermissionList.Where(p => userGroupInfo.rights.Any(u => u == p.Id)).ToList();
                        accountSettings.DeviceGroups.Add(groupInfo);
                    }

                    // --USER INFO PARSE--
                    foreach (var user in userManageInfoNew.userList)
                    {
                        UserInfo userInfo = new();
                        userInfo.Id = (int)user.dwID;
                        // A user with Id 0 whose name is neither admin nor the previous user's
                        // name gets the previous user's Id plus one; for example, after a user
                        // with Id 5 it gets 6. Last() throws if no user has been added yet, and
                        // the whole read then fails.
                        if (userInfo.Id == 0 && !string.IsNullOrEmpty(user.name) && user.name.TrimEnd('\0') != "admin" && user.name.TrimEnd('\0') != accountSettings.DeviceUsers.Last().Username)
                        {
                            userInfo.Id = accountSettings.DeviceUsers.Last().Id + 1;
                        }
                        // Users still at Id 0 that are not admin are dropped, for example one with
                        // an empty name or one repeating the previous user's name.
                        if (userInfo.Id == 0 && user.name.TrimEnd('\0') != "admin")
                        {
                            continue;
                        }

                        userInfo.Description = user.memo.TrimEnd('\0');
                        userInfo.Username = user.name.TrimEnd('\0');
                        userInfo.Password = user.passWord.TrimEnd('\0');
                        // A user whose group Id matches no kept group gets a null GroupInfo.
                        userInfo.GroupInfo = accountSettings.DeviceGroups.FirstOrDefault(g => g.Id == user.dwGroupID);
                        userInfo.PermissionList = accountSettings.PermissionList.Where(p => user.rights.Any(u => u == p.Id)).ToList();
                        // IsReusable is true only when the mask equals exactly 1.
                        userInfo.IsReusable = user.dwFouctionMask == 1;

                        // An invalid device timestamp is replaced with the local time at which the
                        // read happens.
                        userInfo.LastRevision = user.stuTime.IsValidDate() ? user.stuTime.ToDateTime() : DateTime.Now;
                        userInfo.HasAnonymousLogin = user.byIsAnonymous == 1;
                        accountSettings.DeviceUsers.Add(userInfo);
                    }
                }
            }
            else
            {
                // This branch runs when there is still no login handle after the connection
                // attempt, so the error is logged and the result is returned without IsValid set
                // to true.
                DeviceException exception = HandleDeviceError(device);
                logger.Error(exception, "There was an error retrieving user info from device {0}", device.Name);
            }
        }
        catch (Exception ex)
        {
            logger.HandleDeviceSettingsException(ex, device, accountSettings);
            accountSettings.IsValid = false;
        }
        return accountSettings;
    }

    #endregion

    #endregion
}
