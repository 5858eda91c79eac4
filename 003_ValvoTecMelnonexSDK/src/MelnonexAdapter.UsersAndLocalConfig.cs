/*
 * Creates, edits and deletes user groups and user accounts on a device through the native NetSDK,
 * and reads and writes device-level settings through named JSON configuration sections. Each user
 * or group method follows the same path. It makes sure deviceSDKIdMap holds a login handle,
 * blocking on ConnectDevice if it does not. It then converts the model object to an SDK struct,
 * marshals it into unmanaged memory and calls CLIENT_OperateUserInfoNew with an operation code.
 * The configuration methods fetch sections with ConfigManagerGetConfig, check each with
 * IsValidResult, and map fields between the returned "params"/"table" JSON and
 * DeviceMaintenanceSettings. Exceptions raised inside every method are caught and passed to
 * HandleDeviceSettingsException, and the method then reports false or IsValid = false.
 */
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.MelnonexSDK.Structs;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Adds a group and returns true only when the SDK call succeeds. It returns false with
        /// nothing logged if no login handle exists after the connection attempt. It returns false
        /// after logging if the SDK call fails.
        /// </summary>
        public bool CreateNewUserGroup(Device device, GroupInfo groupInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Task.WaitAll blocks the calling thread until the connection task ends. A
                    // faulted task surfaces as an AggregateException, which the catch below
                    // handles. The lookup that follows only succeeds if the connection left a
                    // handle in deviceSDKIdMap.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                // A device that is still absent from the map skips the SDK call entirely and falls
                // through to return false without logging.
                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUserGroup = ConvertToSdkUserGroup(groupInfo);

                    // The buffer is sized from the runtime type of the converted struct, so it
                    // matches the layout that StructureToPtr writes into it.
                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUserGroup.GetType()));
                    Marshal.StructureToPtr(sdkUserGroup, nodeMemPtr, true);

                    // For ADD_GROUP_EX only the first pointer carries data; the other two pointer
                    // arguments are passed as IntPtr.Zero.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.ADD_GROUP_EX, nodeMemPtr, IntPtr.Zero, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    // The exception built by HandleDeviceError is only logged here, not thrown, so
                    // the caller sees just false.
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                // Connection, conversion and marshalling failures all end here, reported together
                // with the device and the group that was being added.
                logger.HandleDeviceSettingsException(ex, device, groupInfo);
            }
            return false;
        }

        /// <summary>
        /// Modifies a group. Both the old and the new group are converted and marshalled into
        /// separate buffers, and both buffers are handed to the SDK in one call.
        /// </summary>
        public bool EditUserGroup(Device device, GroupInfo oldGroupInfo, GroupInfo newGroupInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUserGroup = ConvertToSdkUserGroup(newGroupInfo);
                    var sdkOldUserGroup = ConvertToSdkUserGroup(oldGroupInfo);

                    // Each buffer is sized from its own struct type, so the old and new values
                    // never share memory.
                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUserGroup.GetType()));
                    var oldNodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkOldUserGroup.GetType()));

                    Marshal.StructureToPtr(sdkUserGroup, nodeMemPtr, true);
                    Marshal.StructureToPtr(sdkOldUserGroup, oldNodeMemPtr, true);

                    // MODIFY_GROUP_EX receives the new group in the first pointer and the old
                    // group in the second, so swapping the arguments changes which values are sent
                    // in each position.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.MODIFY_GROUP_EX, nodeMemPtr, oldNodeMemPtr, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                // Failures are reported against newGroupInfo, not oldGroupInfo.
                logger.HandleDeviceSettingsException(ex, device, newGroupInfo);
            }
            return false;
        }

        /// <summary>
        /// Deletes a group. The full converted group is marshalled, and only the DELETE_GROUP_EX
        /// operation code tells this call apart from the add operation.
        /// </summary>
        public bool DeleteUserGroup(Device device, GroupInfo groupInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUserGroup = ConvertToSdkUserGroup(groupInfo);

                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUserGroup.GetType()));
                    Marshal.StructureToPtr(sdkUserGroup, nodeMemPtr, true);

                    // As with creation, only the first pointer is filled for DELETE_GROUP_EX.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.DELETE_GROUP_EX, nodeMemPtr, IntPtr.Zero, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, groupInfo);
            }
            return false;
        }

        /// <summary>
        /// Adds a user account. Unlike the other operations, an SDK failure here is thrown after
        /// logging. The surrounding catch receives that exception at once, so the method still
        /// returns false.
        /// </summary>
        public bool CreateNewUser(Device device, UserInfo userInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    // ConvertToSdkUser produces the struct whose runtime type decides the buffer
                    // size below.
                    var sdkUser = ConvertToSdkUser(userInfo);

                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUser.GetType()));
                    Marshal.StructureToPtr(sdkUser, nodeMemPtr, true);

                    // ADD_USER_EX sends only the new user; the remaining pointers are IntPtr.Zero.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.ADD_USER_EX, nodeMemPtr, IntPtr.Zero, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                    // Rethrowing sends the device error into the catch below, so the same failure
                    // is logged once here and again through HandleDeviceSettingsException with
                    // userInfo.
                    throw deviceException;
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, userInfo);
            }
            return false;
        }

        /// <summary>
        /// Edits a user account. It marshals new and old users the same way EditUserGroup marshals
        /// groups, and a failure returns false without rethrowing.
        /// </summary>
        public bool EditUser(Device device, UserInfo oldUserInfo, UserInfo newUserInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUser = ConvertToSdkUser(newUserInfo);
                    var sdkOldUser = ConvertToSdkUser(oldUserInfo);

                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUser.GetType()));
                    var oldNodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkOldUser.GetType()));

                    Marshal.StructureToPtr(sdkUser, nodeMemPtr, true);
                    Marshal.StructureToPtr(sdkOldUser, oldNodeMemPtr, true);

                    // MODIFY_USER_EX takes the new user first and the old user second.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.MODIFY_USER_EX, nodeMemPtr, oldNodeMemPtr, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                // The new user info is what gets reported on failure.
                logger.HandleDeviceSettingsException(ex, device, newUserInfo);
            }
            return false;
        }

        /// <summary>
        /// Changes a user's password using the same two-struct marshalling as EditUser. Complete
        /// user structs are sent for both the old and the new values, and only the
        /// MODIFY_USER_PWD_EX code differs.
        /// </summary>
        public bool EditUserPassword(Device device, UserInfo oldUserInfo, UserInfo newUserInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUser = ConvertToSdkUser(newUserInfo);
                    var sdkOldUser = ConvertToSdkUser(oldUserInfo);

                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUser.GetType()));
                    var oldNodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkOldUser.GetType()));

                    Marshal.StructureToPtr(sdkUser, nodeMemPtr, true);
                    Marshal.StructureToPtr(sdkOldUser, oldNodeMemPtr, true);

                    // The order is again new user first, old user second.
                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.MODIFY_USER_PWD_EX, nodeMemPtr, oldNodeMemPtr, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, newUserInfo);
            }
            return false;
        }

        /// <summary>
        /// Deletes a user account by marshalling the full converted user with DELETE_USER_EX.
        /// </summary>
        public bool DeleteUser(Device device, UserInfo userInfo)
        {
            try
            {
                //Connect to device if the device is not the list
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var lLoginHandle))
                {
                    var sdkUser = ConvertToSdkUser(userInfo);

                    var nodeMemPtr = Marshal.AllocHGlobal(Marshal.SizeOf(sdkUser.GetType()));
                    Marshal.StructureToPtr(sdkUser, nodeMemPtr, true);

                    if (NetSDKClass.CLIENT_OperateUserInfoNew(lLoginHandle, (int)EM_USEROPERATE_TYPE.DELETE_USER_EX, nodeMemPtr, IntPtr.Zero, IntPtr.Zero, 3000))
                    {
                        return true;
                    }
                    var deviceException = HandleDeviceError(device);
                    logger.Error(deviceException, "There was an error retrieving user info from device {0}", device.Name);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, userInfo);
            }
            return false;
        }

        /// <summary>
        /// Builds maintenance settings from four configuration sections. All four must pass
        /// IsValidResult before any field is mapped; otherwise an otherwise empty object with
        /// IsValid false is returned.
        /// </summary>
        public DeviceMaintenanceSettings GetLocalConfigurationSettings(Device device)
        {
            var output = new DeviceMaintenanceSettings();
            try
            {
                var generalCfg = ConfigManagerGetConfig(device, "General");
                var videoStandardCfg = ConfigManagerGetConfig(device, "VideoStandard");
                var mediaGlobalCfg = ConfigManagerGetConfig(device, "MediaGlobal");
                var storageGroupCfg = ConfigManagerGetConfig(device, "StorageGroup");
                if (!IsValidResult(generalCfg) || !IsValidResult(videoStandardCfg) || !IsValidResult(mediaGlobalCfg) || !IsValidResult(storageGroupCfg))
                {
                    output.IsValid = false;
                    return output;
                }
                // IsValid is set before parsing. A later cast or lookup that throws makes the
                // catch reset it to false, while fields already assigned stay filled.
                output.IsValid = true;
                // A missing MachineName yields null through the string cast, whereas a missing
                // LocalNo makes the int cast throw.
                output.DeviceName = (string)generalCfg["params"]["table"]["MachineName"];
                output.NumberOfDevices = (int)generalCfg["params"]["table"]["LocalNo"];
                // The list is seeded with NTSC, and the device's own system type is appended
                // further down when it differs, so the list holds one or two entries.
                output.SupportedVideoSystemTypes = new System.Collections.Generic.List<VideoSystemType>()
                {
                    VideoSystemType.NTSC
                };
                // The VideoStandard table is a bare string, matched to a VideoSystemType member by
                // case-sensitive Enum.Parse. A string that names no member throws and ends with
                // IsValid false.
                output.VideoSystemType = (VideoSystemType)Enum.Parse(typeof(VideoSystemType), (string)videoStandardCfg["params"]["table"]);
                output.FileDuration = (int)mediaGlobalCfg["params"]["table"]["PacketLength"];

                // The StorageGroup table may be an array or an object. Count() counts elements on
                // a JArray and properties on a JObject, so a one-element array yields its single
                // entry and a multi-property object is used as it is.
                var storageGroupCfgTable = storageGroupCfg["params"]["table"].Count() == 1 ?
                    storageGroupCfg["params"]["table"][0] :
                    storageGroupCfg["params"]["table"];
                // A missing or false OverWrite gives 0 and a true one gives 1, and that integer is
                // cast to WriteType.
                var writeMode = Convert.ToInt32(((storageGroupCfgTable["OverWrite"] != null) && (bool)storageGroupCfgTable["OverWrite"]) ? true : false);
                output.WriteMode = (WriteType)writeMode;
                // For example, when the device reports a type other than NTSC the list becomes
                // NTSC plus that type; when it reports NTSC the list stays at one entry.
                if (!output.SupportedVideoSystemTypes.Contains(output.VideoSystemType))
                {
                    output.SupportedVideoSystemTypes.Add(output.VideoSystemType);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, output);
                output.IsValid = false;
            }
            return output;
        }

        /// <summary>
        /// Writes the General, MediaGlobal and StorageGroup sections. All three are read and
        /// validated first, so a failed read returns false before anything is written.
        /// </summary>
        public bool SetLocalConfigurationSettings(Device device, DeviceMaintenanceSettings settings)
        {
            try
            {
                var generalCfg = ConfigManagerGetConfig(device, "General");
                var mediaGlobalCfg = ConfigManagerGetConfig(device, "MediaGlobal");
                var storageGroupCfg = ConfigManagerGetConfig(device, "StorageGroup");
                if (!IsValidResult(generalCfg) || !IsValidResult(mediaGlobalCfg) || !IsValidResult(storageGroupCfg))
                {
                    return false;
                }
                // Only LocalNo and MachineName come from settings. The current General table is
                // passed with them to AddMissingParams, and the object it returns is what gets
                // written.
                var generalCfgJson = new JObject()
                {
                    {"LocalNo",settings.NumberOfDevices },
                    {"MachineName",settings.DeviceName },
                };
                generalCfgJson = AddMissingParams(generalCfg["params"]["table"], generalCfgJson);
                // Each write's result is stored rather than returned early, so a failed General
                // write does not stop the MediaGlobal or StorageGroup writes.
                var doResult = ConfigManagerSetConfig(device, "General", generalCfgJson);

                var mediaGlobalCfgJson = new JObject()
                {
                    {"PacketLength",settings.FileDuration },
                };
                // MediaGlobal is merged in the same way, so only PacketLength changes.
                mediaGlobalCfgJson = AddMissingParams(mediaGlobalCfg["params"]["table"], mediaGlobalCfgJson);
                var mediaGlobalResult = ConfigManagerSetConfig(device, "MediaGlobal", mediaGlobalCfgJson);

                // The shape check matches the getter: a one-element array has its first entry
                // edited, otherwise the object itself is edited. The fetched table is changed in
                // place, so its other storage fields are sent back with the values the device
                // returned.
                if (storageGroupCfg["params"]["table"].Count() == 1)
                {
                    // OverWrite becomes true only for Overwrite_when_full; any other WriteMode
                    // writes false.
                    storageGroupCfg["params"]["table"][0]["OverWrite"] = settings.WriteMode == WriteType.Overwrite_when_full;
                }
                else
                {
                    storageGroupCfg["params"]["table"]["OverWrite"] = settings.WriteMode == WriteType.Overwrite_when_full;
                }

                // The whole table token, array or object, is sent back, not just the edited entry.
                var storageGroupResult = ConfigManagerSetConfig(device, "StorageGroup", storageGroupCfg["params"]["table"]);

                // Non-short-circuit & combines results that were already computed; for example,
                // true, false and true yield false.
                return doResult & storageGroupResult & mediaGlobalResult;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Builds date, time and NTP settings from the NTP and Locales sections, and fetches the
        /// clock through a separate GetDeviceTime call. Both sections must be valid before any
        /// field is mapped.
        /// </summary>
        public DeviceMaintenanceSettings GetHourDateSettings(Device device)
        {
            var output = new DeviceMaintenanceSettings();
            try
            {
                var ntpCfg = ConfigManagerGetConfig(device, "NTP");
                var localesCfg = ConfigManagerGetConfig(device, "Locales");
                if (!IsValidResult(ntpCfg) || !IsValidResult(localesCfg))
                {
                    output.IsValid = false;
                    return output;
                }
                output.IsValid = true;
                var ntState = ntpCfg["params"]["table"];
                var adminState = localesCfg["params"]["table"];
                // The single TimeFormat string from Locales feeds both the date format and the
                // hour format.
                output.IsSummerTimeActive = (bool)adminState["DSTEnable"];
                var timeFormat = (string)adminState["TimeFormat"];
                output.DateFormat = GetDateFormat(timeFormat);
                output.HourFormat = GetTimeFormat(timeFormat);
                output.SystemTime = GetDeviceTime(device);
                output.SummerDateStartYear = DateTimeUtils.ValidateYear((int)adminState["DSTStart"]["Year"]);
                output.SummerDateStartMonth = (MonthType)DateTimeUtils.ValidateMonth((int)adminState["DSTStart"]["Month"]);
                output.SummerDateStartWeek = (WeekInMonthType)DateTimeUtils.ValidateWeek((int)adminState["DSTStart"]["Week"]);
                // A nonzero week means the DST start is stored as a weekday within the Nth week of
                // the month; a week of 0 means Day holds a calendar day.
                output.IsSummerTimeWeekFormat = (int)output.SummerDateStartWeek != 0;
                if (output.IsSummerTimeWeekFormat)
                {
                    // In week form, Day is cast directly to DayOfWeek, where 0 is Sunday and 6 is
                    // Saturday. The calendar day is then computed from the year, month, week and
                    // weekday.
                    output.SummerDateStartDayOfWeek = (DayOfWeek)((int)adminState["DSTStart"]["Day"]);
                    output.SummerDateStartDay = DateTimeUtils.DayOfMonthByWeek(output.SummerDateStartYear, (int)output.SummerDateStartMonth,
                        (int)output.SummerDateStartWeek, (int)output.SummerDateStartDayOfWeek);
                }
                else
                {
                    // In date form, Day is validated as a day of the month, and the weekday is
                    // derived from the full date.
                    output.SummerDateStartDay = DateTimeUtils.ValidateDay((int)adminState["DSTStart"]["Day"]);
                    output.SummerDateStartDayOfWeek = DateTimeUtils.DayOfWeekByDate(output.SummerDateStartYear, (int)output.SummerDateStartMonth, output.SummerDateStartDay);
                }
                var dstStarthour = DateTimeUtils.ValidateHour((int)adminState["DSTStart"]["Hour"]);
                var dstStarMinute = DateTimeUtils.ValidateMinute((int)adminState["DSTStart"]["Minute"]);
                // For example, Hour 2 and Minute 30 give a TimeSpan of 02:30:00.
                output.SummerDateStartTime = TimeSpan.FromHours(dstStarthour).Add(TimeSpan.FromMinutes(dstStarMinute));
                output.SummerDateEndYear = DateTimeUtils.ValidateYear((int)adminState["DSTEnd"]["Year"]);
                output.SummerDateEndMonth = (MonthType)DateTimeUtils.ValidateMonth((int)adminState["DSTEnd"]["Month"]);
                output.SummerDateEndWeek = (WeekInMonthType)DateTimeUtils.ValidateWeek((int)adminState["DSTEnd"]["Week"]);
                // The end date picks week or date form from the raw JSON Week field, while the
                // start date uses the validated SummerDateStartWeek.
                if ((int)adminState["DSTEnd"]["Week"] != 0)
                {
                    output.SummerDateEndDayOfWeek = (DayOfWeek)((int)adminState["DSTEnd"]["Day"]);
                    output.SummerDateEndDay = DateTimeUtils.DayOfMonthByWeek(output.SummerDateEndYear, (int)output.SummerDateEndMonth,
                        (int)output.SummerDateEndWeek, (int)output.SummerDateEndDayOfWeek);
                }
                else
                {
                    output.SummerDateEndDay = DateTimeUtils.ValidateDay((int)adminState["DSTEnd"]["Day"]);
                    output.SummerDateEndDayOfWeek = DateTimeUtils.DayOfWeekByDate(output.SummerDateEndYear, (int)output.SummerDateEndMonth, output.SummerDateEndDay);
                }
                var dstEndHour = DateTimeUtils.ValidateHour((int)adminState["DSTEnd"]["Hour"]);
                var dstEndMinute = DateTimeUtils.ValidateMinute((int)adminState["DSTEnd"]["Minute"]);
                output.SummerDateEndTime = TimeSpan.FromHours(dstEndHour).Add(TimeSpan.FromMinutes(dstEndMinute));
                output.IsNTPEnabled = (bool)ntState["Enable"];
                // TimeZone may arrive as a name string or as an integer. An integer is used as the
                // key into DateTimeUtils.TimezoneList; for example, 5 reads TimezoneList[5].
                if (ntState["TimeZone"].Type == JTokenType.String)
                {
                    output.TimeZone = (string)ntState["TimeZone"];
                }
                else
                {
                    output.TimeZone = DateTimeUtils.TimezoneList[(int)ntState["TimeZone"]];
                }
                // A missing Address leaves NTPServer null, whereas a missing Port or UpdatePeriod
                // makes the int cast throw, which lands in the catch with IsValid false.
                output.NTPServer = (string)ntState["Address"];
                output.NTPPort = (int)ntState["Port"];
                output.NTPUpdateInterval = (int)ntState["UpdatePeriod"];
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, output);
                // Fields assigned before the failure keep their values; only IsValid marks the
                // result as unusable.
                output.IsValid = false;
            }
            return output;
        }
    }
}
