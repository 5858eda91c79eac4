/*
 * Reads and writes device configuration through the native NetSDK wrapper, mapping each Device's
 * Id to its SDK login handle through deviceSDKIdMap and returning null or false when there is no
 * handle. Reads put a request struct or an empty buffer in unmanaged memory, call
 * CLIENT_QueryDevState or CLIENT_GetNewDevConfig under _configurationLock, and copy the result
 * back as a struct or a JObject. Writes either send the JSON text as it is, or, for the Encode and
 * Network sections, parse it into a native struct and pack it before CLIENT_SetNewDevConfig. SDK
 * failures are logged with the result of HandleDeviceError and reported as null, false or an
 * unfilled struct. Other helpers check JSON reply envelopes, convert the device's six-entry "mask
 * start-end" schedule arrays to model schedules and back, and parse IP ranges.
 */
using NLog;
using Newtonsoft.Json.Linq;
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Sdk = ValvoTec.Model.DeviceSettings;
using Mdl = ValvoTec.Model;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        // === Helper methods ===/* Common device SDK helper methods (kind of retrieve, modify and save configuration) */

        private Structs.NET_EXALARMCHANNELS GetOutputPortInfoEx(IntPtr loginId, int command)
        {
            IntPtr ptrAlarmSize = IntPtr.Zero;
            int nResultSize = 0;

            // Builds the request for the extended alarm-channel query: dwSize is set to the
            // marshalled struct size, the in and out counts are set to 32 and 12, and two
            // unmanaged arrays of NET_EXALARMCHANNELS_INFO entries, sized 32 and 12, are attached
            // to the struct's two pointer fields.
            Structs.NET_EXALARMCHANNELS info = new Structs.NET_EXALARMCHANNELS();
            int nAlarmSize = Marshal.SizeOf(info);
            info.dwSize = (uint)nAlarmSize;
            info.nExAlarmInCount = 32;
            info.nExAlarmOutCount = 12;
            // allocate the memory space of the alarm channels for the sdk
            IntPtr ptrAlarmOutInfoAddr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Structs.NET_EXALARMCHANNELS_INFO)) * 32);
            IntPtr ptrAlarmInInfoAddr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Structs.NET_EXALARMCHANNELS_INFO)) * 12);
            info.pstuExAlarmInInfo = ptrAlarmOutInfoAddr; // alarm input channel information
            info.pstuExAlarmOutInfo = ptrAlarmInInfoAddr; // alarm output channel information


            try
            {
                // The struct, with its array pointers, is copied into an unmanaged buffer that the
                // SDK fills in place, and nAlarmSize is passed as that buffer's length.
                ptrAlarmSize = Marshal.AllocHGlobal(nAlarmSize);
                Marshal.StructureToPtr(info, ptrAlarmSize, true);

                if (ptrAlarmSize == IntPtr.Zero)
                {
                }
                else
                {
                    // Holding _configurationLock keeps this query from running at the same time as
                    // other SDK calls that lock the same object.
                    lock (_configurationLock)
                    {
                        if (ValvoTec.MelnonexSDK.Wrapper.NetSDKClass.CLIENT_QueryDevState(loginId, command, ptrAlarmSize, nAlarmSize, ref nResultSize, 1000))
                        {
                            // On success the header struct is read back from the buffer, and its
                            // pointer fields are used by the loop below to read channel entries.
                            info = (Structs.NET_EXALARMCHANNELS)Marshal.PtrToStructure(ptrAlarmSize, typeof(Structs.NET_EXALARMCHANNELS));

                            List<Structs.NET_EXALARMCHANNELS_INFO> AlarmInInfoStruct = new List<Structs.NET_EXALARMCHANNELS_INFO>();
                            for (int i = 0; i < 24; i++)
                            {
                                AlarmInInfoStruct.Add((Structs.NET_EXALARMCHANNELS_INFO)Marshal.PtrToStructure(info.pstuExAlarmOutInfo,
                                    typeof(Structs.NET_EXALARMCHANNELS_INFO)));
                            }
                        }
                        else
                        {
                            // On a false return, the error details and the deviceSDKIdMap entry
                            // whose handle equals loginId are logged, and info is returned as it
                            // was built above.
                            var error = HandleDeviceError();
                            logger.Error("CLIENT_QueryDevState returned false for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                                this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), error.Message, error.ErrorCode, command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var error = HandleDeviceError();
                logger.Error(ex, "CLIENT_QueryDevState error loading device settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                    this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), error.Message, error.ErrorCode, command);
            }
            finally
            {
                // All three buffers are freed whether the query succeeded, failed or threw. The
                // struct value in info is what the caller gets.
                Marshal.FreeHGlobal(ptrAlarmSize);
                Marshal.FreeHGlobal(ptrAlarmInInfoAddr);
                Marshal.FreeHGlobal(ptrAlarmOutInfoAddr);
            }
            return info;
        }
        /// <summary>
        /// Resolves the device's login handle and runs the input alarm-state query with command 62.
        /// Returns the struct boxed as object, or null when the device has no login entry.
        /// </summary>
        private object GetInputPortCountAndState(Device device)
        {
            if (this.deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
            {
                int command = 62;
                return this.GetInputPortInfo(loginId, command);
            }
            return null;
        }
        /// <summary>
        /// Follows the same pattern as GetOutputPortInfoEx but with no attached arrays. The struct,
        /// with dwSize set, is copied to unmanaged memory, filled by CLIENT_QueryDevState under the
        /// configuration lock, and read back. If the call fails or throws, the returned struct has
        /// only dwSize set.
        /// </summary>
        private NetSDKCS.NET_CLIENT_ALARM_STATE GetInputPortInfo(IntPtr loginId, int command)
        {
            IntPtr ptrData = IntPtr.Zero;
            int nResultSize = 0;
            NetSDKCS.NET_CLIENT_ALARM_STATE info = new NetSDKCS.NET_CLIENT_ALARM_STATE();
            int nSize = Marshal.SizeOf(info);
            info.dwSize = (uint)nSize;

            try
            {
                ptrData = Marshal.AllocHGlobal(nSize);
                Marshal.StructureToPtr(info, ptrData, true);
                if (ptrData == IntPtr.Zero)
                {
                }
                else
                {
                    lock (_configurationLock)
                    {
                        if (NetSDKClass.CLIENT_QueryDevState(loginId, command, ptrData, nSize, ref nResultSize, 1000))
                        {
                            info = (NetSDKCS.NET_CLIENT_ALARM_STATE)Marshal.PtrToStructure(ptrData, typeof(NetSDKCS.NET_CLIENT_ALARM_STATE));
                        }
                        else
                        {
                            var error = HandleDeviceError();
                            logger.Error("CLIENT_QueryDevState returned false for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                                this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), error.Message, error.ErrorCode, command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var error = HandleDeviceError();
                logger.Error(ex, "CLIENT_QueryDevState error loading device settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                    this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), error.Message, error.ErrorCode, command);
            }
            finally
            {
                // Freed on every path. If AllocHGlobal threw, ptrData is still IntPtr.Zero, which
                // FreeHGlobal ignores.
                Marshal.FreeHGlobal(ptrData);
            }
            return info;
        }


        /// <summary>
        /// A null channel yields null. Otherwise the read goes to the channel's device, with the
        /// channel's Number as the SDK channel index.
        /// </summary>
        private JObject ConfigManagerGetConfig(Channel channel, string command)
        {
            if (channel == null)
                return null;

            return this.ConfigManagerGetConfig(channel.Device, command, channel.Number);
        }
        /// <summary>
        /// Returns null when the device is null or has no login handle, the same result as a failed
        /// read. The default channelNumber of -1 is passed to the SDK unchanged.
        /// </summary>
        private JObject ConfigManagerGetConfig(Device device, string command, int channelNumber = -1)
        {
            if (device != null && this.deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
            {
                return this.GetDeviceConfigJson(loginId, command, channelNumber);
            }
            return null;
        }
        /// <summary>
        /// Reads one configuration section by name into a fixed 32 KiB buffer and parses it as
        /// JSON. PtrToStringAnsi reads the SDK's ANSI text up to the first zero byte. Null is
        /// returned when the SDK call fails or when allocation or JSON parsing throws, and each
        /// case is logged.
        /// </summary>
        private JObject GetDeviceConfigJson(IntPtr loginId, string command, int channelNumber = -1)
        {
            IntPtr dataBufferPtr = IntPtr.Zero;
            const uint bufferSize = 32 * 1024;
            JObject settings = null;

            try
            {
                dataBufferPtr = Marshal.AllocHGlobal((int)bufferSize);
                if (dataBufferPtr != IntPtr.Zero)
                {
                    lock (_configurationLock)
                    {
                        // The out value with the returned length is discarded, so reading the
                        // string relies on the terminating zero byte instead.
                        if (NetSDKClass.CLIENT_GetNewDevConfig(loginId, command, channelNumber, dataBufferPtr, bufferSize, out int _, 5000))
                        {
                            settings = JObject.Parse(Marshal.PtrToStringAnsi(dataBufferPtr));
                        }
                        else
                        {
                            var error = HandleDeviceError();
                            logger.Error("CLIENT_GetNewDevConfig returned false for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.",
                                this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), channelNumber, error.Message, error.ErrorCode, command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                var error = HandleDeviceError();
                logger.Error(ex, "CLIENT_GetNewDevConfig error loading device settings for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.",
                    this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), channelNumber, error.Message, error.ErrorCode, command);
            }
            finally
            {
                Marshal.FreeHGlobal(dataBufferPtr);
            }
            return settings;
        }

        /// <summary>
        /// Reads all channel titles in one call, using channel index -1 and the "ChannelTitle"
        /// section to fill channelCount structs. Returns null if the SDK call fails. A channelCount
        /// of 0 still makes the call, over empty arrays.
        /// </summary>
        private List<string> GetDeviceChannelsName(IntPtr loginId, int channelCount)
        {
            List<string> channelNames = new List<string>();

            Structs.AV_CFG_ChannelName[] objects = new Structs.AV_CFG_ChannelName[channelCount];
            object[] objs = new object[channelCount];
            for (int i = 0; i < objects.Length; i++)
            {
                // nStructSize must be set before each struct is boxed into objs, because boxing
                // copies the value and later changes to objects[i] would not reach the SDK.
                objects[i].nStructSize = Marshal.SizeOf(typeof(Structs.AV_CFG_ChannelName));
                objs[i] = objects[i];
            }
            if (!NetSDKClass.GetNewDevConfig(loginId, -1, "ChannelTitle", ref objs,
                typeof(Structs.AV_CFG_ChannelName), 5000))
            {
                return null;
            }

            for (int i = 0; i < objects.Length; i++)
            {
                // Each filled struct is unboxed and its name decoded as ASCII with trailing NUL
                // padding trimmed. A null szName becomes a null entry, so list index stays equal
                // to channel index.
                objects[i] = (Structs.AV_CFG_ChannelName)objs[i];
                channelNames.Add(objects[i].szName != null
                    ? Encoding.ASCII.GetString(objects[i].szName).TrimEnd((char)0x00)
                    : null);
            }
            return channelNames;
        }
        /// <summary>
        /// Single-channel form of GetDeviceChannelsName. Returns the decoded title for
        /// channelNumber, or null if the SDK call fails or the name buffer is null.
        /// </summary>
        private string GetDeviceChannelName(IntPtr loginId, int channelNumber)
        {
            Structs.AV_CFG_ChannelName channelConfig = new Structs.AV_CFG_ChannelName();
            object ptr = new object();
            channelConfig.nStructSize = Marshal.SizeOf(typeof(Structs.AV_CFG_ChannelName));
            ptr = channelConfig;
            if (!NetSDKClass.GetNewDevConfig(loginId, channelNumber, "ChannelTitle", ref ptr,
                typeof(Structs.AV_CFG_ChannelName), 5000))
            {
                return null;
            }
            channelConfig = (Structs.AV_CFG_ChannelName)ptr;
            return channelConfig.szName != null
                ? Encoding.ASCII.GetString(channelConfig.szName).TrimEnd((char)0x00)
                : null;
        }

        /// <summary>
        /// Only "Encode" and "Network" map to a native struct here, and any other command returns
        /// false without contacting the device. A null device, or one with no login handle, also
        /// returns false.
        /// </summary>
        private bool SetDeviceConfigData(Device device, string command, JObject settingsJson, int channelNumber = -1)
        {
            if (device == null || !this.deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
                return false;

            // typeof(Nullable) is never used, because the default case returns before the
            // conversion call.
            var structType = typeof(Nullable);

            switch (command)
            {
                case "Encode":
                    structType = typeof(NET_CFG_ENCODE_INFO);
                    break;
                case "Network":
                    structType = typeof(CFG_NETWORK_INFO);
                    break;
                default:
                    return false;
            }

            return this.SetConvertedConfigData(device, command, structType, settingsJson, loginId, channelNumber);
        }
        /// <summary>
        /// Sends the whole settings object as a JSON request through CLIENT_TransmitInfoForWeb. The
        /// reply lands in a 512 KiB buffer that is freed unread, so success is only the call's
        /// return value. settings.ToString() first runs before the try block, so an exception there
        /// reaches the caller and is not logged.
        /// </summary>
        private bool SetDeviceConnectionConfigData(Device device, JObject settings)
        {
            bool success = false;

            if (device == null || !this.deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
                return false;

            IntPtr jsonPtr = Marshal.StringToHGlobalAnsi(settings.ToString());
            // The length passed is the Encoding.Default byte count of the serialized text, with no
            // terminating zero counted.
            int jsonPtrSize = Encoding.Default.GetByteCount(settings.ToString());

            int resultBufferSize = 1024 * 512; //  bytes
            IntPtr resultBufferPtr = Marshal.AllocHGlobal(resultBufferSize);
            IntPtr stmBuffer = IntPtr.Zero;

            try
            {
                success = NetSDKClass.CLIENT_TransmitInfoForWeb(loginId, jsonPtr, (uint)jsonPtrSize, resultBufferPtr,
                                                 (uint)resultBufferSize, stmBuffer, 3000);

                if (!success)
                {
                    var error = HandleDeviceError();
                    logger.Error("CLIENT_TransmitInfoForWeb returned false when setting device {0} TPC Port, UDP Port and MaxConnections. Message: {1}. Error code: {2}. Command: {3}.",
                        device, error.Message, error.ErrorCode, settings.ToString());
                }
            }
            catch (Exception ex)
            {
                var error = HandleDeviceError();
                logger.Error(ex, "There was an error when trying to save device {0} TPC Port, UDP Port and MaxConnections using CLIENT_TransmitInfoForWeb. Message: {1}. Error code: {2}. Command: {3}.",
                    device, error.Message, error.ErrorCode, settings.ToString());
            }
            finally
            {
                // stmBuffer stays IntPtr.Zero, so freeing it does nothing. jsonPtr and
                // resultBufferPtr are released on every path.
                Marshal.FreeHGlobal(stmBuffer);
                Marshal.FreeHGlobal(jsonPtr);
                Marshal.FreeHGlobal(resultBufferPtr);
            }

            return success;
        }
        /// <summary>
        /// Converts JSON settings to the device's binary form and saves them. cfgBuf holds one
        /// native struct of structType, dataOutBuffer holds the packed result, and error receives
        /// the parse error code. Returns true only when CLIENT_SetNewDevConfig succeeds. The early
        /// returns after a parse or pack failure still run the finally block, so all four buffers
        /// are freed.
        /// </summary>
        private bool SetConvertedConfigData(Device device, string command, Type structType,
            JObject settingsJson, IntPtr loginId, int channelNumber)
        {
            bool success = false;
            uint restart = 0;
            uint errorCode = 0;
            IntPtr error = Marshal.AllocHGlobal(Marshal.SizeOf(errorCode));
            int cfgSize = Marshal.SizeOf(structType); // Size of the config struct
            IntPtr cfgBuf = Marshal.AllocHGlobal(cfgSize); // Unmanaged memory holding the config
            int dataOutBufferSize = 512 * 1024;
            IntPtr dataOutBuffer = Marshal.AllocHGlobal(dataOutBufferSize); // Unmanaged memory holding output buffer
            IntPtr settingsJsonIntPtr = Marshal.StringToHGlobalAnsi(settingsJson.ToString()); // Convert JSON token to IntPtr

            try
            {
                // The order matters: the JSON is parsed into the native struct, the struct is
                // packed into the device format, and only the packed buffer is sent. Failures in
                // the first two steps are logged and stop the send.
                if (!NetSDKClass.CLIENT_ParseData(command, settingsJsonIntPtr, cfgBuf, (uint)cfgSize, error))
                {
                    var details = HandleDeviceError();
                    logger.Error("Unsucessful data parsing for settings of device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                        device, details.Message, details.ErrorCode, command);
                    return false;
                }

                if (!NetSDKClass.CLIENT_PacketData(command, cfgBuf, (uint)cfgSize, dataOutBuffer, (uint)dataOutBufferSize))
                {
                    var error2 = HandleDeviceError();
                    logger.Error("Unsucessful data packing for settings of device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                        device, error2.Message, error2.ErrorCode, command);
                    return false;
                }

                if (cfgBuf != IntPtr.Zero)
                {
                    // The full 512 KiB buffer size is passed as the length. errorCode and restart
                    // are filled by the SDK but not inspected here.
                    success = NetSDKClass.CLIENT_SetNewDevConfig(loginId, command, channelNumber,
                        dataOutBuffer, (uint)dataOutBufferSize, ref errorCode, ref restart, 3000);

                    if (!success)
                    {
                        var error2 = HandleDeviceError();
                        logger.Error("CLIENT_SetNewDevConfig returned false on second attempt to save settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                            device, error2.Message, error2.ErrorCode, command);
                    }
                }
            }
            catch (Exception ex)
            {
                var error2 = HandleDeviceError();
                logger.Error(ex, "There was an error when trying to save settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.",
                    device, error2.Message, error2.ErrorCode, command);
            }
            finally
            {
                Marshal.FreeHGlobal(error);
                Marshal.FreeHGlobal(cfgBuf);
                Marshal.FreeHGlobal(dataOutBuffer);
                Marshal.FreeHGlobal(settingsJsonIntPtr);
            }

            return success;
        }


        /// <summary>
        /// A null channel gives false. Otherwise the save goes to the channel's device, with the
        /// channel's Number as the SDK channel index.
        /// </summary>
        private bool ConfigManagerSetConfig(Channel channel, string name, JToken token)
        {
            return channel != null
                ? this.ConfigManagerSetConfig(channel.Device, name, token, channel.Number)
                : false;
        }
        /// <summary>
        /// The &amp;&amp; short-circuits, so a device with no login handle returns false without
        /// any SDK call. SetDeviceConfigJson performs the actual write.
        /// </summary>
        private bool ConfigManagerSetConfig(Device device, string name, JToken token, int channelNumber = -1)
        {
            return device != null
                ? this.deviceSDKIdMap.TryGetValue(device.Id, out var loginId) && this.SetDeviceConfigJson(loginId, name, token, channelNumber)
                : false;
        }
        /// <summary>
        /// Saves a configuration section by passing the JSON text itself to CLIENT_SetNewDevConfig,
        /// with no parse or pack step. The size is the Encoding.Default byte count of the text. SDK
        /// failure and exceptions are both logged and return false. error and jsonSize receive SDK
        /// output that is not read.
        /// </summary>
        private bool SetDeviceConfigJson(IntPtr loginId, string command, JToken json, int channelNumber = -1)
        {
            IntPtr jsonPtr = IntPtr.Zero;
            uint error = 0;
            bool success = false;

            try
            {
                var jsonStr = json.ToString();
                jsonPtr = Marshal.StringToHGlobalAnsi(jsonStr);
                int stringSize = Encoding.Default.GetByteCount(jsonStr);
                uint jsonSize = 0;

                if (jsonPtr != IntPtr.Zero)
                {
                    success = NetSDKClass.CLIENT_SetNewDevConfig(loginId, command, channelNumber, jsonPtr,
                        (uint)stringSize, ref error, ref jsonSize, 3000);
                    if (!success)
                    {
                        var error2 = HandleDeviceError();
                        logger.Error("CLIENT_SetNewDevConfig returned false saving device settings for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.",
                            this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), channelNumber, error2.Message, error2.ErrorCode, command);
                    }
                }
            }
            catch (Exception ex)
            {
                var error2 = HandleDeviceError();
                logger.Error(ex, "CLIENT_SetNewDevConfig error for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.",
                    this.deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), channelNumber, error2.Message, error2.ErrorCode, command);
            }
            finally
            {
                Marshal.FreeHGlobal(jsonPtr);
                jsonPtr = IntPtr.Zero;
            }

            return success;
        }


        /// <summary>
        /// A reply counts as valid only when it is non-null and its "result" field converts to
        /// true. If the field is missing or not convertible, Value&lt;bool&gt; throws and the catch
        /// returns false, so {"result":"yes"} yields false.
        /// </summary>
        private bool IsValidResult(JObject result)
        {
            try
            {
                return result != null && result["result"].Value<bool>();
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Also requires a "params" member that is present and not JSON null, so
        /// {"result":true,"params":null} fails.
        /// </summary>
        private bool IsValidResultAndParams(JObject result)
        {
            return IsValidResult(result) && result["params"] != null && result["params"].Type != JTokenType.Null;
        }
        /// <summary>
        /// Adds the same present-and-not-null check for params.table on top of
        /// IsValidResultAndParams' conditions.
        /// </summary>
        private bool IsValidResultAndTable(JObject result)
        {
            return IsValidResult(result) && result["params"] != null && result["params"].Type != JTokenType.Null && result["params"]["table"] != null && result["params"]["table"].Type != JTokenType.Null;
        }


        /// <summary>
        /// Each entry has the form "mask HH:mm:ss-HH:mm:ss", where binary digit i of the six-digit
        /// mask selects slot i and PeriodType 2^(5-i). For "5 08:00:00-17:00:00", mask 5 becomes
        /// "000101", so slot 3 gets a period of type 4 and slot 5 gets one of type 1. Entries with
        /// mask 0 add nothing, and null entries are skipped.
        /// </summary>
        private List<Mdl.Schedule> ParseJsonToRecordingSchedule(JArray scheduleJson, DayOfWeek dayOfWeek)
        {
            // There are six slots, one per mask bit with the highest bit first. A slot's DayOfWeek
            // is set only when it receives a period.
            List<Mdl.Schedule> schedules = new List<Mdl.Schedule>() { new Mdl.Schedule(), new Mdl.Schedule(), new Mdl.Schedule(), new Mdl.Schedule(), new Mdl.Schedule(), new Mdl.Schedule() };

            foreach (var periodJson in scheduleJson.Children())
            {
                if (periodJson != null && periodJson.Value<string>() != null)
                {
                    string[] periodString = periodJson.Value<string>().Split(' ');
                    // Convert.ToString(value, 2) gives binary digits without padding, hence the
                    // PadLeft and Substring that follow. A mask above 63 keeps only its low six
                    // bits, so 65 gives "000001".
                    string periodType = Convert.ToString(Convert.ToInt32(periodString[0]), 2);
                    periodType = periodType.PadLeft(6, '0');
                    periodType = periodType.Substring(periodType.Length - 6);


                    for (int i = 0; i < periodType.Length; i++)
                    {
                        if (periodType[i] == '1')
                        {
                            Mdl.TimePeriod timePeriod = new Mdl.TimePeriod();
                            string[] timePeriodString = periodString[1].Split('-');
                            // 24:00:00 becomes 23:59:59 so that DateTime.Parse accepts it.
                            // Remove(6) then keeps "HH:mm:" and appends "00", zeroing the seconds:
                            // that end becomes 23:59:00, and 08:00:30 becomes 08:00:00.
                            timePeriodString = timePeriodString.Select(s => (s == "24:00:00" ? "23:59:59" : s)).ToArray();
                            timePeriodString[0] = timePeriodString[0].Remove(6) + "00";
                            timePeriodString[1] = timePeriodString[1].Remove(6) + "00";
                            timePeriod.StartTime = DateTime.Parse(timePeriodString[0]);
                            timePeriod.EndTime = DateTime.Parse(timePeriodString[1]);
                            schedules[i].TimePeriods.Add(timePeriod);
                            schedules[i].DayOfWeek = dayOfWeek;
                            // PeriodType is set after the period is added to the slot, which works
                            // because the list holds the same object.
                            timePeriod.PeriodType = (Mdl.PeriodType)(int)Math.Pow(2, periodType.Length - 1 - i);
                        }
                    }
                }
            }

            // The result has five schedules in rising bit value: types 1, 2, 4, 16 and 32. Slot 2,
            // the bit with value 8, is left out, so a period carrying only that bit does not
            // appear.
            schedules = new List<Mdl.Schedule>() { schedules[5], schedules[4], schedules[3], schedules[1], schedules[0] };

            return schedules;
        }
        /// <summary>
        /// Reverses ParseJsonToRecordingSchedule. Only the first five schedules are used, so the
        /// list must hold at least five, and their periods are merged into six mask strings.
        /// Callers must keep to six distinct time ranges across those schedules, because a seventh
        /// would index past timePeriods and periodTypes.
        /// </summary>
        private JArray ParseRecordingScheduleToJson(List<Mdl.Schedule> schedules)
        {
            schedules = new List<Mdl.Schedule>() { schedules[0], schedules[1], schedules[2], schedules[3], schedules[4] };

            JArray scheduleJson = new JArray();
            int[] periodTypes = new int[6];
            Mdl.TimePeriod[] timePeriods = new Mdl.TimePeriod[6];
            int nextValue = 0;
            for (int i = 0; i < schedules.Count; i++)
            {
                for (int j = 0; j < schedules[i].TimePeriods.Count; j++)
                {
                    Mdl.TimePeriod timePeriod = schedules[i].TimePeriods[j];
                    // Periods are merged when their start time and end time match. Merged periods
                    // add their PeriodType bits together. For example, two
                    // 08:00-17:00 periods of types 1 and 4 produce "5 08:00:00-17:00:00".
                    Mdl.TimePeriod existingPeriod = timePeriods.FirstOrDefault(p => p != null && p.StartTime.TimeOfDay == timePeriod.StartTime.TimeOfDay && p.EndTime.TimeOfDay == timePeriod.EndTime.TimeOfDay);
                    // TimeOfDay comparison ignores the date part, so periods parsed for different
                    // days still merge.
                    if (existingPeriod != null)
                    {
                        int index = Array.IndexOf(timePeriods, existingPeriod);
                        periodTypes[index] += (int)timePeriod.PeriodType;
                    }
                    else
                    {
                        timePeriods[nextValue] = timePeriod;
                        periodTypes[nextValue++] = (int)timePeriod.PeriodType;
                    }
                }
            }

            // The output always has six strings. Used slots are written as "mask
            // HH:mm:ss-HH:mm:ss" and unused slots as mask 0 over the whole day. Times are written
            // as stored, so an end of 23:59:00 stays 23:59:00.
            for (int i = 0; i < 6; i++)
            {
                string scheduleString = "";
                if (periodTypes[i] != 0)
                {
                    scheduleString = periodTypes[i] + " " + timePeriods[i].StartTime.ToString("HH:mm:ss") + "-" + timePeriods[i].EndTime.ToString("HH:mm:ss");
                }
                else
                {
                    scheduleString = "0 00:00:00-23:59:59";
                }
                scheduleJson.Add(scheduleString);
            }

            return scheduleJson;
        }

        /// <summary>
        /// In this plain schedule form, any entry whose mask text is not "0" becomes a Normal
        /// period, whatever its bits, and mask-0 entries are dropped. Unlike the recording parser,
        /// seconds are kept, and 24:00:00 is mapped to 23:59:59 so that DateTime.Parse accepts it.
        /// </summary>
        private Mdl.Schedule ParseJsonToSchedule(JArray scheduleJson, DayOfWeek dayOfWeek)
        {
            Mdl.Schedule schedule = new Mdl.Schedule();
            schedule.DayOfWeek = dayOfWeek;

            foreach (var periodJson in scheduleJson.Children())
            {
                string[] periodString = periodJson.Value<string>().Split(' ');
                if (periodString[0] != "0")
                {
                    Mdl.TimePeriod timePeriod = new Mdl.TimePeriod();
                    string[] timePeriodString = periodString[1].Split('-');
                    timePeriodString = timePeriodString.Select(s => (s == "24:00:00" ? "23:59:59" : s)).ToArray();
                    timePeriod.PeriodType = Mdl.PeriodType.Normal;
                    timePeriod.StartTime = DateTime.Parse(timePeriodString[0]);
                    timePeriod.EndTime = DateTime.Parse(timePeriodString[1]);
                    schedule.TimePeriods.Add(timePeriod);
                }
            }

            return schedule;
        }
        /// <summary>
        /// Writes the first six periods as "1 start-end" using HourString and pads the rest with
        /// disabled "0 00:00:00-24:00:00" entries. Periods beyond the sixth are not written, and
        /// each written period gets mask 1 whatever its PeriodType.
        /// </summary>
        private JArray ParseScheduleToJson(Mdl.Schedule schedule)
        {
            var periodTypes = schedule.TimePeriods;
            int periodTypeCount = schedule.TimePeriods.Count;

            /* Always six periods */
            var scheduleJson = new JArray();
            for (int i = 0; i < 6; i++)
            {
                scheduleJson.Add(i < periodTypeCount
                  ? "1 " + (HourString(periodTypes[i].StartTime) + "-" + HourString(periodTypes[i].EndTime))
                  : "0 00:00:00-24:00:00"
                );
            }
            return scheduleJson;
        }

        /// <summary>
        /// A range is written as "start-end", and text without '-' is treated as a single address.
        /// Only the first two parts of the split are used, so "a-b-c" gives the range from a to b.
        /// </summary>
        private Sdk.IpAddressRange ParseIpRangeJson(string json)
        {
            if (json.Contains("-"))
            {
                string[] addresses = json.Split('-');
                return new Sdk.IpAddressRange(addresses[0], addresses[1]);
            }
            else
            {
                return new Sdk.IpAddressRange(json);
            }
        }
    }
}
