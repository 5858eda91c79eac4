/*
 * Reads, writes and converts camera device data through the native client SDK: motion-detection
 * capabilities, hard-disk state and control, system, version and encoder configuration, device
 * time, locale date and time formats, user records and alarm output state. Several methods share
 * one pattern. If the device has no entry in deviceSDKIdMap they block on ConnectDevice, then look
 * the login handle up again. They then marshal request structs into AllocHGlobal buffers, call the
 * SDK with a millisecond timeout, copy the result back, and free the buffers in finally. Methods
 * with a try/catch log failures instead of rethrowing, so callers get null, false or a default
 * struct. Small helpers round bit rates, pull bit fields out of status bytes, map format strings
 * to enums, and build SDK structs with dwSize and array fields preset.
 */
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NetSDKCS;
using MoreLinq;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Returns null unless the SDK capability query succeeds for the channel's device,
        /// including when no login handle can be obtained or an exception is caught.
        /// </summary>
        public MotionDetectionInformation GetVideoDetectConfig(Channel channel)
        {
            MotionDetectionInformation motionDetectionInformation = null;
            Device device = channel.Device;
            // Both native buffers are allocated before the try, and the finally below frees them
            // on every path.
            int netInSize = Marshal.SizeOf<NET_IN_VIDEO_DETECT_CAPS>();
            IntPtr inParam = Marshal.AllocHGlobal(netInSize);
            IntPtr outParam = Marshal.AllocHGlobal(Marshal.SizeOf<NET_OUT_VIDEO_DETECT_CAPS>());

            // dwSize is filled in before marshaling so the SDK receives the declared struct size
            // in both the input and the output buffer.
            NET_OUT_VIDEO_DETECT_CAPS videoDetectCapsStruct = new NET_OUT_VIDEO_DETECT_CAPS
            {
                dwSize = (uint)Marshal.SizeOf<NET_OUT_VIDEO_DETECT_CAPS>()
            };
            NET_IN_VIDEO_DETECT_CAPS videoDetectInParam = new NET_IN_VIDEO_DETECT_CAPS
            {
                dwSize = (uint)netInSize,
                nChannel = channel.Number
            };

            try
            {
                // Connecting blocks the calling thread until ConnectDevice finishes. The handle is
                // looked up again afterwards because the connection may fail and leave no map
                // entry, in which case the method falls through to return null.
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));

                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                {
                    Marshal.StructureToPtr(videoDetectInParam, inParam, false);
                    Marshal.StructureToPtr(videoDetectCapsStruct, outParam, false);
                    // Capability type 5 is passed with a 5000 ms timeout. The output struct is
                    // only read back when the call reports success.
                    if (NetSDKClass.CLIENT_GetDevCaps(idPtr, 5, inParam, outParam, 5000))
                    {
                        videoDetectCapsStruct = (NET_OUT_VIDEO_DETECT_CAPS)Marshal.PtrToStructure(outParam, typeof(NET_OUT_VIDEO_DETECT_CAPS));
                        List<SmartMotionType> supportedSmartMotionTypes = new List<SmartMotionType>();
                        if (videoDetectCapsStruct.stuSmartMotionCaps.bSupport)
                        {
                            // Only the first nSmartTypeNum entries of emSmartMotionType are
                            // copied. When bSupport is false the list stays empty, but it is still
                            // assigned to SmartMotionTypes.
                            var supportTypeCount = videoDetectCapsStruct.stuSmartMotionCaps.nSmartTypeNum;
                            for (int i = 0; i < supportTypeCount; i++)
                                supportedSmartMotionTypes.Add(videoDetectCapsStruct.stuSmartMotionCaps.emSmartMotionType[i]);
                        }
                        motionDetectionInformation = new MotionDetectionInformation
                        {
                            GridColumns = (int)videoDetectCapsStruct.nMotionColumns,
                            GridRows = (int)videoDetectCapsStruct.nMotionRows,
                            IsSmartMotion = videoDetectCapsStruct.stuSmartMotionCaps.bSupport,
                            SmartMotionTypes = supportedSmartMotionTypes
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // HandleDeviceError supplies the SDK's message and error code, which are logged
                // next to the caught exception. Nothing is rethrown, and the method returns null.
                DeviceException exception = HandleDeviceError(device);
                logger.Error(ex, "There was an error saving device settings for device {0}. Message: {1}. Error code: {2}.", device, exception.Message, exception.ErrorCode);
            }
            finally
            {
                Marshal.FreeHGlobal(inParam);
                Marshal.FreeHGlobal(outParam);
            }
            return motionDetectionInformation;
        }

        /// <summary>
        /// Rounds to the nearest multiple of the step chosen by BitRateDivisor, with an exact half
        /// rounding down. For 1000 the step is 256 and the remainder is 232, which is above 128, so
        /// the result is 1000 + 256 - 232 = 1024. For 600 the remainder is 88, so the result is
        /// 512.
        /// </summary>
        private int RoundBitRate(int value)
        {
            int divisor = BitRateDivisor(value);
            int modulus = value % divisor;
            if (modulus <= divisor / 2)
            {
                return value - modulus;
            }
            else
            {
                return value + divisor - modulus;
            }
        }

        /// <summary>
        /// Returns half of the highest power of two not above the value. Each loop pass shifts out
        /// one bit, so exponent ends at the bit length minus 2. For 1000, whose bit length is 10,
        /// the result is 1 &lt;&lt; 8 = 256.
        /// </summary>
        private int BitRateDivisor(int value)
        {
            int exponent = -2;
            for (int underlyingValue = value; underlyingValue > 0; underlyingValue >>= 1)
            {
                exponent++;
            }
            // For values up to 2, and for zero or negative values where the loop never runs,
            // exponent would be negative. It is clamped so the divisor becomes 1 and RoundBitRate
            // returns the value unchanged.
            if (exponent < 0)
            {
                exponent = 0;
            }
            return 1 << exponent;
        }

        /// <summary>
        /// Returns true whenever a login handle is found and no exception occurs, even if
        /// SetupDeviceTime reports failure; that case only logs a warning. A null device or a
        /// failed connection returns false.
        /// </summary>
        bool SetDeviceTime(Device device, DateTime dateTime)
        {
            if (device != null)
            {
                try
                {
                    if (!deviceSDKIdMap.ContainsKey(device.Id))
                        Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));

                    if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                    {
                        // The current device time is read before it is overwritten so the sync
                        // event can record the change as an old => new pair.
                        var oldTime = GetDeviceTime(device);
                        if (!NetSDKClass.SetupDeviceTime(idPtr, dateTime))
                        {
                            logger.Warn("Could not set time for device {0}:{1}", device.Id, device.Name);
                        }
                        else
                        {
                            LogEventFactory.LogEventInfo(EventType.DeviceTimeSync, $"{oldTime:yyyy/MM/dd HH:mm:ss} => {dateTime:yyyy/MM/dd HH:mm:ss}", device.Name, "");
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "SetDeviceTime error for device {0}:{1}", device.Id, device.Name);
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first character of the pattern matters. For example, "dd-MM-yyyy" gives
        /// DayMonthYear and "MM/dd/yyyy" gives MonthDayYear. Any other first character, and also a
        /// null or whitespace string, gives YearMonthDay.
        /// </summary>
        DateFormatOptions GetDateFormat(string dateTimeString)
        {
            if (!string.IsNullOrWhiteSpace(dateTimeString))
                switch (dateTimeString[0])
                {
                    case 'M':
                        return DateFormatOptions.MonthDayYear;
                    case 'd':
                        return DateFormatOptions.DayMonthYear;
                    default:
                        return DateFormatOptions.YearMonthDay;
                }
            else
                return DateFormatOptions.YearMonthDay;
        }

        /// <summary>
        /// Unlike the date overload, this expects a non-null string. Any capital H means 24-hour,
        /// so "yyyy-MM-dd HH:mm" gives HourSystem24 and "yyyy-MM-dd hh:mm" gives HourSystem12.
        /// </summary>
        TimeFormatOptions GetTimeFormat(string dateTimeString)
        {
            return dateTimeString.Contains("H") ? TimeFormatOptions.HourSystem24 : TimeFormatOptions.HourSystem12;
        }

        /// <summary>
        /// When the disk query fails, QueryDevStateHD returns a default struct whose dwDiskNum is
        /// 0, so the result is an empty list.
        /// </summary>
        List<DiskInfo> QueryDiskInfo(Device device)
        {
            NET_HARDDISK_STATE diskDevState = QueryDevStateHD(device);
            List<DiskInfo> disks = new List<DiskInfo>();
            for (uint i = 0; i < diskDevState.dwDiskNum; i++)
            {
                DiskInfo disk = new DiskInfo
                {
                    Name = (int)diskDevState.stDisks[i].bDiskNum,
                    Type = (HddType)ByteToInt(diskDevState.stDisks[i].dwStatus, 4, 7),
                    State = (HddState)ByteToInt(diskDevState.stDisks[i].dwStatus, 0, 3),
                    FreeSpace = diskDevState.stDisks[i].dwFreeSpace,
                    TotalSpace = diskDevState.stDisks[i].dwVolume
                };
                disks.Add(disk);
            }
            return disks;
        }

        /// <summary>
        /// The struct is boxed into an object because NETClient.QueryDevState takes it by ref
        /// object. Without a login or on failure, the default struct is returned, so dwDiskNum is
        /// 0.
        /// </summary>
        private NET_HARDDISK_STATE QueryDevStateHD(Device device)
        {
            object tmpObj = default(NET_HARDDISK_STATE);

            if (device != null)
            {
                try
                {
                    if (!deviceSDKIdMap.ContainsKey(device.Id))
                        Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));

                    if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                    {
                        // State query type 4 is used here, with a 3000 ms timeout.
                        if (!NETClient.QueryDevState(idPtr, 4, ref tmpObj, typeof(NET_HARDDISK_STATE), 3000))
                        {
                            DeviceException exception = HandleDeviceError(device);
                            logger.Error("QueryDevStateHD returned false for device {0}. Message: {1}. Error code: {2}.", device, exception.Message, exception.ErrorCode);
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "QueryDevStateHD error for device {0}:{1}", device.Id, device.Name);
                }
            }

            return (NET_HARDDISK_STATE)tmpObj;
        }

        /// <summary>
        /// Copies bits start..end inclusive of the byte into the low bits of an int. BitArray index
        /// 0 is the least significant bit. The range must lie within 0..7, or the BitArray indexer
        /// throws.
        /// </summary>
        private int ByteToInt(byte value, int start, int end)
        {
            BitArray valueBits = new BitArray(new[] { value });
            BitArray tmpBits = new BitArray(end - start + 1);
            int varIndex = 0;
            for (int i = start; i <= end; i++)
            {
                tmpBits[varIndex] = valueBits[i];
                varIndex += 1;
            }
            int[] result = new int[1];
            // A BitArray of at most 8 bits fits in the single int, so result[0] holds the
            // extracted field.
            tmpBits.CopyTo(result, 0);
            return result[0];
        }

        /// <summary>
        /// Sends a disk control command for the given disk and reports whether the SDK accepted it.
        /// Returns false when no login is available or an exception is caught.
        /// </summary>
        private bool ControlDisk(Device device, int ctrlType, int diskNumber)
        {
            NET_HARDDISK_STATE diskState = QueryDevStateHD(device);
            //get disk state
            NET_DEV_DISKSTATE diskStateStruct = default(NET_DEV_DISKSTATE);
            // Scans all reported disks for a matching bDiskNum. If several match, the last one
            // wins. If none match, stuDisk keeps its default value.
            for (int i = 0; i < diskState.dwDiskNum; i++)
            {
                if (diskState.stDisks[i].bDiskNum == diskNumber)
                    diskStateStruct = diskState.stDisks[i];
            }
            IntPtr pParam = IntPtr.Zero;
            bool result = false;
            DISKCTRL_PARAM diskCtrlParam = new DISKCTRL_PARAM
            {
                dwSize = (uint)Marshal.SizeOf<DISKCTRL_PARAM>(),           // size of the structure
                nIndex = diskNumber,                      // hard disk number
                ctrlType = ctrlType,                  // specified disk controller
                stuDisk = diskStateStruct                  // Disk/Partition information
            };
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));

                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                {
                    // The native buffer is only allocated once a login handle exists. When pParam
                    // is still IntPtr.Zero, FreeHGlobal in finally is a no-op.
                    pParam = Marshal.AllocHGlobal(Marshal.SizeOf<DISKCTRL_PARAM>());
                    if (pParam != IntPtr.Zero)
                    {
                        Marshal.StructureToPtr(diskCtrlParam, pParam, false);
                        // The 20000 ms timeout is longer than the query timeouts used elsewhere in
                        // this file.
                        result = NETClient.ControlDevice(idPtr, EM_CtrlType.DISK, pParam, 20000);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "There was an error loading device settings ControlDisk for device {0}:{1}:{2}", device, ctrlType, diskNumber);
            }
            finally
            {
                Marshal.FreeHGlobal(pParam);      // free memory
                pParam = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// Returns size structs, each prepared by NewNetStream, so the SDK has a buffer for every
        /// array element.
        /// </summary>
        private NET_STREAM_CFG_CAPS[] NewNetStreamArray(int size)
        {
            NET_STREAM_CFG_CAPS[] streamCaps = new NET_STREAM_CFG_CAPS[size];
            for (int i = 0; i < size; i++)
                streamCaps[i] = NewNetStream();

            return streamCaps;
        }

        private NET_STREAM_CFG_CAPS NewNetStream()
        {
            // Each array field is given a buffer of the listed length (64, 4, 1024 and 16), and
            // dwSize is set so the struct can be marshaled and filled by the SDK.
            return new NET_STREAM_CFG_CAPS
            {
                dwSize = (uint)Marshal.SizeOf<NET_STREAM_CFG_CAPS>(),
                nAudioCompressionTypes = new int[64],
                stuResolutionTypes = new NET_RESOLUTION_INFO[64],
                nResolutionFPSMax = new int[64],
                bH264ProfileRank = new byte[4],
                stuIndivResolutionTypes = new NET_RESOLUTION[1024],
                nIndivResolutionNums = new int[16]
            };
        }

        /// <summary>
        /// The struct goes into native memory, the SDK fills it in place, and it is copied back
        /// into info only when the call succeeds. On failure the caller's info is left as passed.
        /// </summary>
        private bool QueryUserInfoNew(IntPtr lLoginID, ref USER_MANAGE_INFO_NEW info)
        {
            bool ret = false;
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(info.GetType()));
                Marshal.StructureToPtr(info, ptr, true);
                ret = NetSDKClass.CLIENT_QueryUserInfoNew(lLoginID, ptr, IntPtr.Zero, 3000);
                if (ret)
                    info = (USER_MANAGE_INFO_NEW)Marshal.PtrToStructure(ptr, info.GetType());
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return ret;
        }

        /// <summary>
        /// Builds an empty USER_MANAGE_INFO_NEW ready for QueryUserInfoNew.
        /// </summary>
        private USER_MANAGE_INFO_NEW NewUserManageInfoNew()
        {
            USER_MANAGE_INFO_NEW info = default(USER_MANAGE_INFO_NEW);
            // Round-tripping a zero-filled native buffer through PtrToStructure yields a struct
            // whose array fields are already populated with zeroed elements. The loops below index
            // rightList, groupList, userList and groupListEx and rely on this.
            var structPtr = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            //Fill in the structure with 0
            Marshal.Copy(new byte[Marshal.SizeOf(info)], 0, structPtr, Marshal.SizeOf(info));
            info = (USER_MANAGE_INFO_NEW)Marshal.PtrToStructure(structPtr, info.GetType());
            Marshal.FreeHGlobal(structPtr);


            // The outer struct and every nested entry get their own dwSize before the struct is
            // handed to the SDK.
            info.dwSize = (uint)Marshal.SizeOf(info.GetType());

            for (int i = 0; i < info.rightList.Length; i++)
            {
                info.rightList[i].dwSize = (uint)Marshal.SizeOf(typeof(OPR_RIGHT_NEW));
            }

            for (int i = 0; i < info.groupList.Length; i++)
            {
                info.groupList[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_GROUP_INFO_NEW));
            }

            for (int i = 0; i < info.userList.Length; i++)
            {
                info.userList[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_INFO_NEW));
            }

            for (int i = 0; i < info.groupListEx.Length; i++)
            {
                info.groupListEx[i].dwSize = (uint)Marshal.SizeOf(typeof(USER_GROUP_INFO_EX2));
            }

            return info;
        }

        /// <summary>
        /// Maps a GroupInfo onto the SDK group struct, including its id, name, memo and permission
        /// ids.
        /// </summary>
        private USER_GROUP_INFO_NEW ConvertToSdkUserGroup(GroupInfo groupInfo)
        {
            USER_GROUP_INFO_NEW sdkGroup = new USER_GROUP_INFO_NEW
            {
                dwSize = (uint)Marshal.SizeOf<USER_GROUP_INFO_NEW>(),
                dwID = (uint)groupInfo.Id,
                name = groupInfo.GroupName,
                memo = groupInfo.Description
            };

            // At most 1024 permission ids are copied into the fixed rights array. dwRightNum is
            // set from the full PermissionList count.
            sdkGroup.rights = new uint[1024];
            for (int i = 0; i < groupInfo.PermissionList.Count && i < 1024; i++)
                sdkGroup.rights[i] = (uint)groupInfo.PermissionList[i].Id;

            sdkGroup.dwRightNum = (uint)groupInfo.PermissionList.Count;

            return sdkGroup;
        }

        /// <summary>
        /// Maps a UserInfo onto the SDK user struct. userInfo.GroupInfo must be non-null because
        /// its Id is read.
        /// </summary>
        private USER_INFO_NEW ConvertToSdkUser(UserInfo userInfo)
        {
            USER_INFO_NEW sdkUser = new USER_INFO_NEW
            {
                dwSize = (uint)Marshal.SizeOf<USER_INFO_NEW>(),
                dwID = (uint)userInfo.Id,
                dwGroupID = (uint)userInfo.GroupInfo.Id,
                name = userInfo.Username,
                passWord = userInfo.Password,
                memo = userInfo.Description,
                dwFouctionMask = userInfo.IsReusable ? 1u : 0,//0=not reusable else reusable
                stuTime = NET_TIME.FromDateTime(userInfo.LastRevision),
                byIsAnonymous = userInfo.HasAnonymousLogin ? (byte)1 : (byte)0,//0=not anonymous else anonymous
                byReserve = new byte[7]
            };

            // The same 1024-entry cap and full-count dwRightNum rule as in ConvertToSdkUserGroup
            // apply here.
            sdkUser.rights = new uint[1024];
            for (int i = 0; i < userInfo.PermissionList.Count && i < 1024; i++)
                sdkUser.rights[i] = (uint)userInfo.PermissionList[i].Id;

            sdkUser.dwRightNum = (uint)userInfo.PermissionList.Count;

            return sdkUser;
        }

        /// <summary>
        /// Does not connect first; it only works with an existing login handle. Otherwise, and on
        /// failure, the default struct is returned.
        /// </summary>
        private NET_DHDEV_VERSION_INFO GetDeviceVersion(Device device)
        {
            object tmpObj = default(NET_DHDEV_VERSION_INFO);
            try
            {
                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                {
                    // State query type 15 is used here, with a 2000 ms timeout.
                    if (!NETClient.QueryDevState(idPtr, 15, ref tmpObj, typeof(NET_DHDEV_VERSION_INFO), 2000))
                    {
                        DeviceException exception = HandleDeviceError(device);
                        logger.Error(exception, "GetDeviceVersion returned false for device {0}:{1}", device.Id, device.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetDeviceVersion error for device {0}:{1}", device.Id, device.Name);
            }
            return (NET_DHDEV_VERSION_INFO)tmpObj;
        }

        /// <summary>
        /// Reads device-wide system attributes using config command 1 with channel -1. It needs an
        /// existing login and returns the default struct on any failure.
        /// </summary>
        private DHDEV_SYSTEM_ATTR_CFG GetDeviceSystemAttribute(Device device)
        {
            var structSize = Marshal.SizeOf(typeof(DHDEV_SYSTEM_ATTR_CFG));
            IntPtr ptr = Marshal.AllocHGlobal(structSize);
            DHDEV_SYSTEM_ATTR_CFG result = default(DHDEV_SYSTEM_ATTR_CFG);
            if (device != null)
            {
                try
                {
                    if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                    {
                        UInt32 retlen = 0;
                        if (ptr != IntPtr.Zero)
                        {
                            if (NetSDKClass.CLIENT_GetDevConfig(idPtr, 1u, -1, ptr, (uint)structSize, ref retlen, 5000))
                            {
                                result = Marshal.PtrToStructure<DHDEV_SYSTEM_ATTR_CFG>(ptr);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "GetDeviceSystemAttribute error for device {0}:{1}", device.Id, device.Name);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            return result;
        }

        /// <summary>
        /// Connects if needed, then reads encoder config using command 64 on channel 0 with a 10000
        /// ms timeout. On failure it logs the SDK error and returns the default struct.
        /// </summary>
        private DEV_ENCODER_CFG GetDeviceEncoderConfig(Device device)
        {
            var structSize = Marshal.SizeOf(typeof(DEV_ENCODER_CFG));
            var structPtr = Marshal.AllocHGlobal(structSize);
            DEV_ENCODER_CFG result = default(DEV_ENCODER_CFG);
            if (device != null)
            {
                try
                {
                    if (!deviceSDKIdMap.ContainsKey(device.Id))
                        Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));

                    if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
                    {
                        UInt32 retlen = 0;
                        if (structPtr != IntPtr.Zero)
                        {
                            if (NetSDKClass.CLIENT_GetDevConfig(idPtr, 64u, 0, structPtr, (uint)structSize, ref retlen, 10000))
                            {
                                result = Marshal.PtrToStructure<DEV_ENCODER_CFG>(structPtr);
                            }
                            else
                            {
                                DeviceException exception = HandleDeviceError(device);
                                logger.Error(exception);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "GetDeviceEncoderConfig error for device {0}:{1}", device.Id, device.Name);
                }
                finally
                {
                    Marshal.FreeHGlobal(structPtr);
                }
            }
            return result;
        }

        /// <summary>
        /// Progress callback for a device upgrade. When nTotalSize is 0, nSendSize carries a status
        /// code: -1 means success and -2 means failure. A positive nTotalSize means nSendSize is
        /// the number of bytes sent so far.
        /// </summary>
        private void UpgradeCallback(IntPtr lLoginId, IntPtr lUpgradechannel, Int32 nTotalSize, Int32 nSendSize, Int64 dwUser)
        {
            if (nTotalSize == 0)
            {
                if (nSendSize == -1)
                {
                    logger.Warn("Device upgrade successful");
                }
                else if (nSendSize == -2)
                {
                    logger.Warn("Device upgrade failed");
                }
                else
                {
                    logger.Warn("Device upgrade returned unknown code: {0}", nSendSize);
                }
            }
            else if (nTotalSize > 0)
            {
                // The percentage is logged only near multiples of 10. With 200 total and 20 sent,
                // progress is 10.0 and is logged; with 21 sent it is 10.5 and is skipped.
                float progress = (float)100 * nSendSize / nTotalSize;
                if (progress % 10 < 0.005)
                    logger.Warn("Upgrade Progress: " + progress.ToString());
            }
            else
            {
                logger.Error("Device upgrade returned unexpected nTotalSize: {0}", nTotalSize);
            }
        }

        /// <summary>
        /// Returns null when the config fetch fails and an empty string when params or params.table
        /// is null. Otherwise it returns the table value as a string.
        /// </summary>
        private string GetVideoStandard(Channel channel)
        {
            JObject standardJson = ConfigManagerGetConfig(channel, "VideoStandard");

            if (standardJson == null) { return null; }

            if (standardJson["params"].Type == JTokenType.Null ||
                standardJson["params"]["table"].Type == JTokenType.Null)
            {
                return string.Empty;
            }

            return standardJson["params"]["table"].Value<string>();
        }

        /// <summary>
        /// Channel-level Locales is tried first, then device-level Locales with channel -1. The
        /// single TimeFormat pattern holds both the date and time parts, and the string overload
        /// decodes it.
        /// </summary>
        DateFormatOptions GetDateFormat(Channel channel)
        {
            //get
            JObject dateFormatJson = ConfigManagerGetConfig(channel, "Locales");
            if (!IsValidResult(dateFormatJson))
            {
                dateFormatJson = ConfigManagerGetConfig(channel.Device, "Locales", -1);
            }
            if (IsValidResult(dateFormatJson))
            {
                if (dateFormatJson["params"].HasValues &&
                    dateFormatJson["params"]["table"].HasValues &&
                    dateFormatJson["params"] is JObject)
                {
                    string DateTimeFormat = dateFormatJson["params"]["table"]["TimeFormat"].Value<string>();
                    return GetDateFormat(DateTimeFormat);
                }
            }
            // Falls back to YearMonthDay when no valid Locales result, params or table is
            // available.
            return DateFormatOptions.YearMonthDay;
        }

        TimeFormatOptions GetTimeFormat(Channel channel)
        {
            //get
            JObject timeFormatJson = ConfigManagerGetConfig(channel, "Locales");
            if (!IsValidResult(timeFormatJson))
            {
                timeFormatJson = ConfigManagerGetConfig(channel.Device, "Locales", -1);
            }
            if (IsValidResult(timeFormatJson))
            {
                if (timeFormatJson["params"].HasValues &&
                    timeFormatJson["params"]["table"].HasValues &&
                    timeFormatJson["params"] is JObject)
                {
                    string DateTimeFormat = timeFormatJson["params"]["table"]["TimeFormat"].Value<string>();
                    return GetTimeFormat(DateTimeFormat);
                }
            }
            // Falls back to the 24-hour format under the same conditions as the date lookup.
            return TimeFormatOptions.HourSystem24;
        }

        /// <summary>
        /// Returns false when no usable Locales table can be read, so nothing is written in that
        /// case.
        /// </summary>
        private bool SetDateTimeFormat(Channel channel, DateFormatOptions dateFormat, TimeFormatOptions timeFormat)
        {
            //get
            JObject dateFormatJson = ConfigManagerGetConfig(channel, "Locales");
            if (!IsValidResult(dateFormatJson))
            {
                dateFormatJson = ConfigManagerGetConfig(channel.Device, "Locales", -1);
            }
            if (!IsValidResultAndParams(dateFormatJson) ||
                dateFormatJson["params"]["table"] == null ||
                dateFormatJson["params"]["table"].Type == JTokenType.Null)
            {
                return false;
            }

            // Only TimeFormat is set here, built from both enums. The current table and this
            // object go through DeepCopyMissingParams, and the object it returns is what gets
            // written.
            JObject jObject = new JObject
            {
                { "TimeFormat", DateTimeUtils.DateAndTimeFormatToString(dateFormat, timeFormat) }
            };
            jObject = DeepCopyMissingParams(dateFormatJson["params"]["table"], jObject);

            return ConfigManagerSetConfig(channel, "Locales", jObject);
        }

        /// <summary>
        /// Packs a list of structs into one contiguous native block of singleObjSize bytes per
        /// item. The caller owns the returned pointer and must free it; IntPtr.Zero is returned on
        /// error.
        /// </summary>
        private IntPtr ObjectArrayToPtr<T>(List<T> array, int singleObjSize)
        {
            IntPtr pointer;
            try
            {
                pointer = Marshal.AllocHGlobal(singleObjSize * 2);
                byte[] arr = new byte[singleObjSize];
                // One scratch array is reused for every item. SelectMany reads all of its bytes
                // before the next item is marshaled, and ToArray takes copies, so each item's
                // bytes land in order.
                byte[] items = array.SelectMany((obj, index) =>
                {
                    Marshal.StructureToPtr(obj, pointer, true);
                    Marshal.Copy(pointer, arr, 0, singleObjSize);
                    return arr;
                }).ToArray();
                Marshal.FreeHGlobal(pointer);
                IntPtr ptr = Marshal.AllocHGlobal(items.Length);
                Marshal.Copy(items, 0, ptr, items.Length);
                return ptr;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns the boxed normal alarm-channel state from query 339, or null when the device has
        /// no login handle. Query 341 is also issued through GetOutputPortInfoEx, but only the
        /// first result is returned.
        /// </summary>
        private object GetOutputPortCountAndState(Device device)
        {
            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr idPtr))
            {
                int command = 339;

                var res = GetOutputPortInfo(idPtr, command);

                command = 341;
                var resAlarmOut = GetOutputPortInfoEx(idPtr, command);
                return res;
            }
            return null;
        }

        /// <summary>
        /// dwSize and emType NORMAL are set before marshaling so the SDK knows the struct size and
        /// which channel type to report.
        /// </summary>
        private NET_CLIENT_ALARM_CHANNELS_STATE GetOutputPortInfo(IntPtr loginId, int command)
        {
            IntPtr ptr = IntPtr.Zero;
            int error = 0;
            NET_CLIENT_ALARM_CHANNELS_STATE pState = default(NET_CLIENT_ALARM_CHANNELS_STATE);
            int structSize = Marshal.SizeOf(pState);
            pState.dwSize = (uint)structSize;
            pState.emType = EM_ALARM_CHANNEL_TYPE.NORMAL;
            try
            {
                ptr = Marshal.AllocHGlobal(structSize);
                Marshal.StructureToPtr(pState, ptr, true);
                if (ptr != IntPtr.Zero)
                {
                    // _configurationLock serializes this SDK state query with the other code that
                    // takes the same lock. The timeout is 1000 ms.
                    lock (_configurationLock)
                    {
                        if (NetSDKClass.CLIENT_QueryDevState(loginId, command, ptr, structSize, ref error, 1000))
                        {
                            pState = Marshal.PtrToStructure<NET_CLIENT_ALARM_CHANNELS_STATE>(ptr);
                        }
                        else
                        {
                            DeviceException exception = HandleDeviceError(null);
                            // The log entry identifies the device by searching deviceSDKIdMap for
                            // the entry whose handle equals loginId. A default pair is printed
                            // when there is no match.
                            logger.Error("CLIENT_QueryDevState returned false for device {0}. Message: {1}. Error code: {2}. Command: {3}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), exception.Message, exception.ErrorCode, command);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DeviceException exception = HandleDeviceError(null);
                logger.Error(ex, "CLIENT_QueryDevState error loading device settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), exception.Message, exception.ErrorCode, command);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
                //free memory
            }

            // On failure pState still holds only the dwSize and emType that were set before the
            // call.
            return pState;
        }
    }
}
