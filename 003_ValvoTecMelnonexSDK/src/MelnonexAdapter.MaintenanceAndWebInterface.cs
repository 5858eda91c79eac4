/*
 * Reads and writes a device's maintenance settings (NTP and locale time, the serial port,
 * automatic reboot and file retention, version data), builds web interface addresses, reboots
 * devices and drives firmware upgrades. Most settings methods follow one pattern: read the current
 * named config with ConfigManagerGetConfig, build a JObject holding only the fields being changed,
 * pass it with the fetched table to AddMissingParams, then write the result with
 * ConfigManagerSetConfig. Getters report failure through the IsValid flag of the returned
 * DeviceMaintenanceSettings rather than by throwing. Native calls take their login handle from
 * deviceSDKIdMap, shared with the rest of the partial class, and most of them do nothing when the
 * device has no entry there. Firmware upgrades share the _upgradeId field, so each new upgrade
 * first stops the one still held there.
 */
using NetSDKCS;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using static ValvoTec.MelnonexSDK.Wrapper.NetSDKClass;

namespace ValvoTec.MelnonexSDK
{
    /*
     * https://netsdkdemo.readthedocs.io/en/latest/index.html
     * https://dahuawiki.com/CGI_Protocol/CGI_v3.010
     * 
     * NetSDK - A low-level library that provides Melnonex device control.
     * Configuration library - Based on CGI protocol, access config manager by encapsulating HTTP protocol GET and POST requests,
     * Currently, NetSDK_CS does not have a grabAT command wappered class while NetSDK_C++ does. The wrapper for these commands is implemented.
     */
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Writes three things in turn: the NTP config, the Locales config (time format and summer
        /// time) and the device clock. A failure in one does not stop the later ones, and the
        /// method returns true only when all three report success. Any exception is logged and
        /// gives false.
        /// </summary>
        public bool SetHourDateSettings(Device device, DeviceMaintenanceSettings settings)
        {
            try
            {
                // NTP
                var ntpConfig = ConfigManagerGetConfig(device, "NTP");
                var localeConfig = ConfigManagerGetConfig(device, "Locales");

                // Both configs are read before anything is written, so a failed read returns false
                // and leaves the device unchanged.
                if (!IsValidResult(ntpConfig) || !IsValidResult(localeConfig))
                {
                    return false;
                }

                var ntp = new JObject
                    {
                        { "Enable", settings.IsNTPEnabled},
                        { "Address", settings.NTPServer },
                        { "Port", settings.NTPPort },
                        { "UpdatePeriod", settings.NTPUpdateInterval },
                    };

                // Devices store the NTP time zone in one of two forms. When the current value is a
                // string, the zone name is sent as it is. Otherwise the device expects a number,
                // which is the position of settings.TimeZone in DateTimeUtils.TimezoneList.
                if (ntpConfig["params"]["table"]["TimeZone"].Type == JTokenType.String)
                {
                    ntp["TimeZone"] = settings.TimeZone;
                }
                else
                {
                    ntp["TimeZone"] = DateTimeUtils.TimezoneList.IndexOf(settings.TimeZone);
                }

                // The table just read is passed with the new fields to AddMissingParams, and its
                // result is what gets written, so the write is based on the device's current NTP
                // table.
                ntp = AddMissingParams(ntpConfig["params"]["table"], ntp);

                bool ntpSuccess = ConfigManagerSetConfig(device, "NTP", ntp);

                // Date
                var dateTime = new JObject
                {
                    { "DSTEnable", settings.IsSummerTimeActive },
                    { "TimeFormat", DateTimeUtils.DateAndTimeFormatToString(settings.DateFormat, settings.HourFormat) },
                    {
                        "DSTStart", new JObject {
                            { "Day", settings.IsSummerTimeWeekFormat ? (int)settings.SummerDateStartDayOfWeek : settings.SummerDateStartDay },
                            { "Month", (int)settings.SummerDateStartMonth },
                            { "Year", settings.SummerDateStartYear },
                            { "Week", settings.IsSummerTimeWeekFormat ? (int)settings.SummerDateStartWeek : 0 },
                            { "Hour", settings.SummerDateStartTime.Hours },
                            { "Minute", settings.SummerDateStartTime.Minutes },
                        }
                    },
                    {
                        "DSTEnd", new JObject {
                            { "Day", settings.IsSummerTimeWeekFormat ? (int)settings.SummerDateEndDayOfWeek : settings.SummerDateEndDay },
                            { "Month", (int)settings.SummerDateEndMonth },
                            { "Year", settings.SummerDateEndYear },
                            { "Week", settings.IsSummerTimeWeekFormat ? (int)settings.SummerDateEndWeek : 0 },
                            { "Hour", settings.SummerDateEndTime.Hours },
                            { "Minute", settings.SummerDateEndTime.Minutes },
                        }
                    }
                };

                // Summer time boundaries use one of two encodings. In week format, Day holds the
                // day of week and Week the week number. Otherwise, Day holds the day of the month
                // and Week is 0. Hour and Minute come from the TimeSpan start and end times.
                dateTime = AddMissingParams(localeConfig["params"]["table"], dateTime);

                bool dateSuccess = ConfigManagerSetConfig(device, "Locales", dateTime);
                // The clock itself is set by a separate call and is not part of the Locales
                // config.
                bool timeSuccess = SetDeviceTime(device, settings.SystemTime);

                return ntpSuccess && dateSuccess && timeSuccess;
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
            }
            return false;
        }

        /// <summary>
        /// Reads the first entry of the "Comm" table. Its Attribute array is positional: index 0 is
        /// the baud rate, 1 the data bits, 2 the parity and 3 the stop bits. A failed read or an
        /// empty table gives IsValid false.
        /// </summary>
        public DeviceMaintenanceSettings GetRs232Settings(Device device)
        {
            var settings = new DeviceMaintenanceSettings();

            try
            {
                var rs232Config = ConfigManagerGetConfig(device, "Comm");
                if (!IsValidResult(rs232Config) || !rs232Config["params"]["table"].HasValues)
                {
                    settings.IsValid = false;
                    return settings;
                }

                settings.IsValid = true;

                var tableObject = rs232Config["params"]["table"][0];
                // The protocol name is looked up in SerialProtocolMap. A name missing from the map
                // throws, which the catch turns into IsValid false.
                settings.RS232FunctionType = SerialProtocolMap[tableObject["ProtocolName"].ToString()];
                settings.RS2323DatabitType = (AddressBitType)int.Parse(tableObject["Attribute"][1].ToString());
                // The device reports stop bits as text, which is turned into an enum member name
                // by prefixing "_" and replacing "." with "_". For example, "1.5" becomes "_1_5"
                // and "1" becomes "_1".
                settings.RS232StopbitType = (StopbitType)Enum.Parse(typeof(StopbitType), "_" + tableObject["Attribute"][3].ToString().Replace(".", "_"));
                // Baud rate and data bits are parsed as integers and cast straight to their enums,
                // so the enum values must equal the numbers the device sends.
                settings.RS232BaudRateType = (TransmissionRateType)int.Parse(tableObject["Attribute"][0].ToString());
                settings.RS232ParityType = (ParityType)Enum.Parse(typeof(ParityType), tableObject["Attribute"][2].ToString());
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
                settings.IsValid = false;
            }
            return settings;
        }

        /// <summary>
        /// Builds the Attribute array in the same positional order that GetRs232Settings reads.
        /// Stop bits are turned back from enum names: the leading "_" is dropped and "_" becomes
        /// ".", so "_1_5" is sent as "1.5". The protocol name comes from ReverseSerialProtocolMap.
        /// </summary>
        public bool SetRs232Settings(Device device, DeviceMaintenanceSettings settings)
        {
            try
            {
                var rs232Config = ConfigManagerGetConfig(device, "Comm");
                if (!IsValidResult(rs232Config))
                {
                    return false;
                }

                var rs232 = new JObject
                {
                    {
                        "Attribute", new JArray{
                            (int)settings.RS232BaudRateType,
                            (int)settings.RS2323DatabitType,
                            settings.RS232ParityType.ToString(),
                            settings.RS232StopbitType.ToString().Substring(1).Replace("_",".")
                        }
                    },
                    { "ProtocolName", ReverseSerialProtocolMap[settings.RS232FunctionType] },
                };

                var tableObject = rs232Config["params"]["table"];
                // Only the first table entry is used as the base. The result is written as a
                // single object, not as the table array it was read from.
                rs232 = AddMissingParams(tableObject[0], rs232);

                return ConfigManagerSetConfig(device, "Comm", rs232);
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
            }
            return false;
        }

        /// <summary>
        /// Reads two configs. From AutoMaintain it takes the reboot day and hour. From
        /// StorageGlobal it takes FileHoldTime, which is stored as the number of days after which
        /// files are deleted. Parse or lookup errors are caught and give IsValid false.
        /// </summary>
        public DeviceMaintenanceSettings GetSelfMaintenanceSettings(Device device)
        {
            var settings = new DeviceMaintenanceSettings();
            try
            {
                var autoMaintainObject = ConfigManagerGetConfig(device, "AutoMaintain");
                var storageObject = ConfigManagerGetConfig(device, "StorageGlobal");

                if (!IsValidResult(autoMaintainObject) || storageObject == null)
                {
                    settings.IsValid = false;
                    return settings;
                }

                settings.IsValid = true;

                var autoMaintainParams = autoMaintainObject["params"]["table"];
                // AutoRebootDay is a number cast directly to DaysSelectionType, so the enum values
                // must match the device's day codes.
                settings.SelfMaintenanceDaysSelectionType = (DaysSelectionType)int.Parse(autoMaintainParams["AutoRebootDay"].ToString());
                settings.SelfMaintenanceHour = int.Parse(autoMaintainParams["AutoRebootHour"].ToString());

                settings.SelfMaintenanceDeletionDaysAgo = int.Parse(storageObject["params"]["table"]["FileHoldTime"].ToString());

            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
                settings.IsValid = false;
            }
            return settings;
        }

        /// <summary>
        /// Writes the reboot schedule and the file retention period as two separate config writes.
        /// Both are attempted, and the result is true only when both succeed.
        /// </summary>
        public bool SetSelfMaintenanceSettings(Device device, DeviceMaintenanceSettings settings)
        {
            try
            {
                var autoMaintainObject = ConfigManagerGetConfig(device, "AutoMaintain");
                var storageObject = ConfigManagerGetConfig(device, "StorageGlobal");
                if (autoMaintainObject == null || storageObject == null)
                {
                    return false;
                }

                var rebootJson = new JObject
                {
                    { "AutoRebootDay", (int)settings.SelfMaintenanceDaysSelectionType },
                    { "AutoRebootHour", settings.SelfMaintenanceHour }
                };

                var params1 = autoMaintainObject["params"]["table"];
                rebootJson = AddMissingParams(params1, rebootJson);

                bool rebootSettings = ConfigManagerSetConfig(device, "AutoMaintain", rebootJson);

                var daysJson = new JObject
                {
                    { "FileHoldTime", settings.SelfMaintenanceDeletionDaysAgo }
                };

                var params2 = storageObject["params"]["table"];
                daysJson = AddMissingParams(params2, daysJson);

                bool storageSettings = ConfigManagerSetConfig(device, "StorageGlobal", daysJson);
                return rebootSettings && storageSettings;
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
            }
            return false;
        }

        /// <summary>
        /// Combines three native queries into readable strings: version info, system attributes and
        /// device type. The build date is also saved on device.CurrentVersion as a side effect.
        /// Missing parts become "Unknown", and any exception gives IsValid false.
        /// </summary>
        public DeviceMaintenanceSettings GetVersionSettings(Device device)
        {
            var settings = new DeviceMaintenanceSettings();
            try
            {
                NET_DHDEV_VERSION_INFO versionInfo = GetDeviceVersion(device);
                DHDEV_SYSTEM_ATTR_CFG systemConfig = GetDeviceSystemAttribute(device);
                var deviceType = GetDeviceType(device);
                string serialNumber;
                // The serial number is taken from the system attribute struct when present, and
                // otherwise from the version info. The fixed-size byte buffers are padded with NUL
                // characters, which are trimmed before the text is uppercased.
                if (systemConfig.szDevSerialNo != null)
                {
                    serialNumber = Encoding.Default.GetString(systemConfig.szDevSerialNo).TrimEnd('\0').ToUpper();
                }
                else
                {
                    serialNumber = versionInfo.szDevSerialNo != null ? Encoding.ASCII.GetString(versionInfo.szDevSerialNo).TrimEnd('\0').ToUpper() : "";
                }

                // The build date is packed so that its hexadecimal digits read as a date. The last
                // two hex digits are the day, the two before them are the month, and all leading
                // digits are the year. For example, a trailing "0C" gives day 12. The system
                // attribute value is preferred, and the version info value is used when it is 0.
                var rawDate = systemConfig.stVersion.dwSoftwareBuildDate != 0 ? systemConfig.stVersion.dwSoftwareBuildDate.ToString("X") : versionInfo.dwSoftwareBuildDate.ToString("X");
                var rawDateLength = rawDate.Length;

                string year = "0";
                string month = "0";
                string day = "0";
                // Fewer than seven hex digits cannot hold a year of three digits plus month and
                // day. In that case, the build stays "0 - 0 - 0" and CurrentVersion is not
                // touched.
                if (rawDateLength >= 7)
                {
                    int yearVal = int.Parse(rawDate.Substring(0, rawDate.Length - 4), NumberStyles.HexNumber);
                    int monthVal = int.Parse(rawDate.Substring(rawDateLength - 4, 2), NumberStyles.HexNumber);
                    int dayVal = int.Parse(rawDate.Substring(rawDateLength - 2, 2), NumberStyles.HexNumber);

                    year = yearVal.ToString("D4");
                    month = monthVal.ToString("D2");
                    day = dayVal.ToString("D2");

                    // The DateTime constructor throws if the decoded month or day is out of range.
                    // The catch then marks the result invalid, even though the other fields may
                    // already be filled.
                    device.CurrentVersion = new DateTime(yearVal, monthVal, dayVal);
                }

                settings.IsValid = true;
                settings.DeviceType = deviceType;
                if (string.IsNullOrWhiteSpace(settings.DeviceType))
                {
                    settings.DeviceType = "Unknown";
                }
                // The result reads as the version text followed by ", Build: YYYY - MM - DD", with
                // the year padded to four digits and the month and day to two.
                settings.DeviceSoftwareVersion = (versionInfo.szSoftWareVersion != null ? Encoding.ASCII.GetString(versionInfo.szSoftWareVersion).TrimEnd('\0') : "Unknown")
                    + ", Build: " + year + " - " + month + " - " + day;
                settings.DeviceSerialNumber = !string.IsNullOrWhiteSpace(serialNumber) ? serialNumber : "Unknown";
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Asks the device, over its existing login, whether a newer firmware is available (nWay
        /// 0). On a failed call the error is logged, but the info is still built from whatever
        /// outParam holds, and the check date is updated either way. A device with no login gets an
        /// empty FirmwareUpdateInfo.
        /// </summary>
        public FirmwareUpdateInfo CheckFirmwareLastUpdate(Device device)
        {
            //If connected, check versions on RPC
            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                NET_IN_CHECK_CLOUD_UPGRADER inParam = new NET_IN_CHECK_CLOUD_UPGRADER();
                // The native SDK structs carry their own marshaled size in dwSize, which must be
                // set before the call for both the in and the out struct.
                inParam.dwSize = (uint)Marshal.SizeOf(inParam);
                inParam.nWay = 0;

                NET_OUT_CHECK_CLOUD_UPGRADER outParam = new NET_OUT_CHECK_CLOUD_UPGRADER();
                outParam.dwSize = (uint)Marshal.SizeOf(outParam);

                bool bSucceed = CLIENT_CheckCloudUpgrader(loginId, ref inParam, ref outParam, NetSDK.DefaultQueryWaitTime);
                if (!bSucceed)
                {
                    var error = HandleDeviceError(device);
                    logger.Error("Unable to check latest firmware update for device {0}: {1}", device.Name, error);
                }

                device.LatestVersionCheckDate = DateTime.Now;
                return new FirmwareUpdateInfo(outParam.szOldVersion, outParam.szNewVersion,
                    outParam.szAttention, outParam.szPackageURL, outParam.szPackageID, outParam.szCheckSum, outParam.szBuildTime);
            }

            return new FirmwareUpdateInfo();
        }

        /// <summary>
        /// Reboots through the native control call. A device that is not logged in is first
        /// connected, blocking the caller until ConnectDevice finishes. If the login still cannot
        /// be found, nothing is sent and the result is false.
        /// </summary>
        public bool RebootDevice(Device device)
        {
            bool result = false;
            var pTemp = IntPtr.Zero;
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    //Connect for a single operation
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
                {
                    //Allocate reboot memory
                    pTemp = Marshal.AllocHGlobal(0x8000);
                    if (pTemp != IntPtr.Zero)
                    {
                        result = NETClient.ControlDevice(loginId, EM_CtrlType.REBOOT, pTemp, NetSDK.DefaultQueryWaitTime);
                    }
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "There was an error rebooting device {0}", device);
            }
            finally
            {
                Marshal.FreeHGlobal(pTemp);
                pTemp = IntPtr.Zero;
            }
            return result;
        }

        /// <summary>
        /// Returns the Port value of the device's "Web" config. A missing config or key, or any
        /// exception, gives 0, which callers treat as "port unknown".
        /// </summary>
        public int GetWebSettings(Device device)
        {
            try
            {
                JObject httpConfig = ConfigManagerGetConfig(device, "Web");
                if (httpConfig == null || httpConfig["params"] == null || httpConfig["params"]["table"] == null || httpConfig["params"]["table"]["Port"] == null)
                {
                    return 0;
                }

                return int.Parse(httpConfig["params"]["table"]["Port"].ToString());
            }
            catch (Exception e)
            {
                logger.HandleDeviceSettingsException(e, device);
            }
            return 0;
        }

        /// <summary>
        /// Same lookup as the public overload, but it reads the config through a raw login handle
        /// with GetDeviceConfigJson, and exceptions are logged against the handle.
        /// </summary>
        private int GetWebSettings(IntPtr loginId)
        {
            try
            {
                JObject httpConfig = GetDeviceConfigJson(loginId, "Web");
                if (httpConfig == null || httpConfig["params"] == null || httpConfig["params"]["table"] == null || httpConfig["params"]["table"]["Port"] == null)
                {
                    return 0;
                }

                return int.Parse(httpConfig["params"]["table"]["Port"].ToString());
            }
            catch (Exception e)
            {
                logger.HandleExceptionFullStack(e, loginId.ToString());
            }
            return 0;
        }

        // return web format interface, include port, if cannot connect, the interface will be null
        public Task<string> GetAddressWebInterfaceDeviceByRegister(Device device, ConnectionType connectionType)
        {
            // Runs on a worker thread and applies only to devices currently connected over P2P;
            // any other device gets an empty string. An explicit IP, DNS or ExtraIP choice builds
            // a direct address through that route, and any other choice goes through a P2P tunnel.
            return Task.Run(() =>
            {
                // only visible for type the p2p type registred device
                if (device.CurrentConnectionType != ConnectionType.P2P)
                {
                    return "";
                }

                if (connectionType != ConnectionType.IP && connectionType != ConnectionType.DNS && connectionType != ConnectionType.ExtraIP) // P2P
                {
                    return GetAddressWebInterfaceByP2P(device);
                }
                return GetAddressWebInterfaceByAddressConnection(device, connectionType); // LAN
            });
        }

        // return web format interface, include port, if cannot connect, the interface will be null
        public Task<string> GetAddressWebInterfaceDevice(Device device)
        {
            // Uses a P2P tunnel only when the device has the cloud flag set and its current
            // connection is not IP, DNS or ExtraIP. Every other device gets a direct address with
            // the default IP route.
            return Task.Factory.StartNew(() =>
            {
                if (device.IsCallazoCloudEnabled &&
                    device.CurrentConnectionType != ConnectionType.IP
                    && device.CurrentConnectionType != ConnectionType.DNS && device.CurrentConnectionType != ConnectionType.ExtraIP)
                {
                    // P2P device select p2p connection
                    return GetAddressWebInterfaceByP2P(device);
                }
                return GetAddressWebInterfaceByAddressConnection(device);
            });
        }
        /// <summary>
        /// Opens a local tunnel to the device's web port, then probes it with one HTTP request. A
        /// 302 answer is taken to mean the device redirects to HTTPS. The port in the redirect is
        /// then tunneled again through GetSSLInterfaceTunnel, and an https loopback address is
        /// returned. Results: "" means no tunnel or an exception; null means the redirect could not
        /// be used; otherwise a loopback URL is returned.
        /// </summary>
        private string GetAddressWebInterfaceByP2P(Device device)
        {
            var tunnelId = GetWebInterfaceTunnel(device);
            try
            {
                if (tunnelId == 0)
                {
                    return ""; // no tunnel was made
                }

                // default web port is left out of the address
                string httpUri = tunnelId == 80 ? "http://127.0.0.1/" : "http://127.0.0.1:" + tunnelId;
                HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(httpUri);
                // Auto-redirect is off so the 302 and its Location header reach this code instead
                // of being followed. Error status codes make GetResponse throw a WebException,
                // which lands in the catch and gives "".
                httpReq.AllowAutoRedirect = false;
                using (HttpWebResponse response = (HttpWebResponse)httpReq.GetResponse())
                {
                    using (response.GetResponseStream()) // ensure response is cleaned up
                    {
                        if (response.StatusCode == HttpStatusCode.Found)
                        {
                            var location = response.GetResponseHeader("Location");
                            // get port based on the location, maybe have better way to analysis the port
                            // the location return value maybe Location: /../../alarm.hmtl, so we need validate whether the result is contact with port
                            var lastPortNumberIndex = location.LastIndexOf(":");
                            // The port is taken from after the last colon. A relative Location
                            // such as "/../alarm.html" has no colon, so LastIndexOf gives -1 and
                            // the method returns null.
                            if (lastPortNumberIndex <= 0)
                            {
                                return null;
                            }

                            int port;
                            // get last two characters and then exclude them as they are /
                            if (int.TryParse(location.Substring(lastPortNumberIndex + 1, location.Length - lastPortNumberIndex - 2), out port))
                            {
                                port = GetSSLInterfaceTunnel(device, port);
                                if (port == 0) // if port is invalid, will return null
                                {
                                    return null;
                                }
                                return "https://127.0.0.1:" + port;
                            }
                            return null;
                        }
                    }
                }
                // Any other successful status means the tunnel serves plain HTTP, so the tunnel
                // URL itself is returned.
                return httpUri; // tunneling was found, address returned ready for browser or other use
            }
            catch (Exception e)
            {
                logger.Error("Failed probing port {0} for redirect with message {1}.", tunnelId, e.Message);
            }
            return "";
        }
        /// <summary>
        /// Builds a direct http URL from an address and the web port. A port read from the device's
        /// Web config is stored on device.HttpPort. When the read gives 0, the stored port is used
        /// instead.
        /// </summary>
        private string GetAddressWebInterfaceByAddressConnection(Device device, ConnectionType connectionType = ConnectionType.IP)
        {
            string httpUri = "";
            /*
             * Client makes a CLIENT_Login request
             * CLIENT_Login is successful, webPort is now populated on the device object
             */
            int port = GetWebSettings(device);
            if (port != 0)
            {
                device.HttpPort = port;
            }
            else if (device.HttpPort != 0)
            {
                port = device.HttpPort;
            }

            string address = device.Address;
            // For a P2P device, the address is picked by the requested route: the main IP, the
            // domain address or the first extra IP. For other devices, device.Address is used.
            if (device.CurrentConnectionType == ConnectionType.P2P)
            {
                switch (connectionType)
                {
                    case ConnectionType.IP:
                        address = device.MainIPAddress;
                        break;
                    case ConnectionType.DNS:
                        address = device.DomainAddress;
                        break;
                    case ConnectionType.ExtraIP:
                        address = device.ExtraIp.First().Ip;
                        break;
                }
            }

            // IPv6 literals are wrapped in brackets as URL syntax requires. For both IPv6 and
            // IPv4, port 80 is left out of the URL.
            if (IPAddress.TryParse(address, out IPAddress ipAdd))
            {
                if (ipAdd.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    httpUri = port == 80 ? "http://[" + ipAdd.ToString() + "]/" : "http://[" + ipAdd.ToString() + "]:" + port + "/";
                }
                else if (ipAdd.AddressFamily == AddressFamily.InterNetwork)
                {
                    httpUri = port == 80 ? "http://" + ipAdd.ToString() + "/" : "http://" + ipAdd.ToString() + ":" + port + "/";
                }
            }
            else
            {
                // A non-IP address is accepted only if it has letters followed by a dot somewhere,
                // as in "cam.example". Anything else leaves the result as an empty string.
                var regex = new Regex(@"[A-Za-z]+\.");
                if (address != null && regex.IsMatch(address))
                {
                    httpUri = port == 80 ? "http://" + address + "/" : "http://" + address + ":" + port + "/";
                }
            }

            return httpUri;
        }
        /// <summary>
        /// Scans UDP ports upward from 5050 and takes the first one that can be bound and released.
        /// If that port is not 5050, it is set as the SDK's device search broadcast port. The
        /// result is 5050 when 5050 itself was free, when no other port was found or when the SDK
        /// call failed.
        /// </summary>
        private int GetFreePort()
        {
            int broadcastPort = 5050;
            bool result = false;
            for (int port = 5050; port <= 49151; port++)
            {
                try
                {
                    var udpClient = new UdpClient(port);
                    udpClient.Close();
                    broadcastPort = port;
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }

            if (broadcastPort != 5050)
            {
                //Free port was found, set parameter.
                var param = new NET_DEVICE_SEARCH_PARAM();
                // The struct is copied to unmanaged memory because CLIENT_SetDeviceSearchParam
                // takes a pointer, with dwSize holding the marshaled size.
                param.dwSize = (uint)Marshal.SizeOf<NET_DEVICE_SEARCH_PARAM>();
                param.wBroadcastLocalPort = (ushort)broadcastPort;

                var m_pSearchParam = new IntPtr();
                m_pSearchParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_DEVICE_SEARCH_PARAM)));
                Marshal.StructureToPtr(param, m_pSearchParam, true);

                result = CLIENT_SetDeviceSearchParam(m_pSearchParam);
            }

            if (!result)
            {
                return 5050; //Return the default broadcast port
            }

            return broadcastPort;
        }
        /// <summary>
        /// Asks the P2P SDK to map the device's HTTP port to a local port. The returned id is used
        /// directly as that local port number. If the new port does not answer, the device's own
        /// Port and WebPort are probed too. Only when all three probes fail is the mapping deleted
        /// and 0 returned.
        /// </summary>
        private int GetWebInterfaceTunnel(Device device)
        {
            int tunnelId = 0;
            tunnelId = _p2pSDK.AddHttpPort(device.Id, device.SerialNumber, (ushort)device.HttpPort, 0, (ushort)device.Port, (ushort)device.WebPort);
            if (tunnelId != 0)
            {
                //We check if the tunnel was made successfully 
                if (!_p2pSDK.TestPortConnection((ushort)tunnelId))
                {
                    //too fast p2p response
                    if (!_p2pSDK.TestPortConnection((ushort)device.Port) && !_p2pSDK.TestPortConnection((ushort)device.WebPort))
                    {
                        _p2pSDK.DeleteHttpPort();
                        tunnelId = 0; //We indicate tunneling error
                    }
                }
            }
            return tunnelId;
        }
        /// <summary>
        /// Works only for a logged-in device. It maps the redirected HTTPS port to a new local port
        /// with SwapToSSLPort, then checks it with the same three probes as GetWebInterfaceTunnel.
        /// 0 means no usable tunnel.
        /// </summary>
        private int GetSSLInterfaceTunnel(Device device, int port)
        {
            int tunnelId = 0;
            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                tunnelId = _p2pSDK.SwapToSSLPort(device.Id, device.SerialNumber, (ushort)port, 0);
                if (tunnelId != 0)
                {
                    //We check if the tunnel was made successfully
                    if (!_p2pSDK.TestPortConnection((ushort)tunnelId))
                    {
                        //too fast p2p response
                        if (!_p2pSDK.TestPortConnection((ushort)device.Port) && !_p2pSDK.TestPortConnection((ushort)device.WebPort))
                        {
                            _p2pSDK.DeleteHttpPort();
                            tunnelId = 0; //We indicate tunneling error
                        }
                    }
                }
            }
            return tunnelId;
        }

        /// <summary>
        /// Any upgrade still held in _upgradeId is stopped first, and the field is cleared only if
        /// the stop succeeds. A new upgrade then needs a login and an existing file.
        /// CLIENT_StartUpgradeEx registers _upgradeCallback and returns a handle, and
        /// CLIENT_SendUpgrade starts sending the file. The result is true only when sending starts.
        /// </summary>
        public bool StartFirmwareUpgradeFromFile(Device device, string filePath)
        {
            bool result = false;
            if (_upgradeId != 0)
            {
                if (CLIENT_StopUpgrade(_upgradeId))
                {
                    _upgradeId = 0;
                }
            }

            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                if (File.Exists(filePath))
                {
                    // Create the upgrade task
                    _upgradeId = CLIENT_StartUpgradeEx(loginId, EM_UPGRADE_TYPE.EM_UPGRADE_BIN, filePath, _upgradeCallback, IntPtr.Zero);
                    if (_upgradeId != 0)
                    {
                        // send file
                        result = CLIENT_SendUpgrade(_upgradeId);
                        logger.Warn("Starting device upgrade: {0}", result ? "success" : "failure");
                    }
                    else
                    {

                        var error = HandleDeviceError(device);
                        logger.Error("Upgrade failed with code {0}:{1}.", error.ErrorCode, error.Message);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Queries the device's upgrade state over its login. An nState of 1 means an upgrade is
        /// available. Any other state, a failed query (which is logged) or a missing login gives
        /// false.
        /// </summary>
        public bool CheckFirmwareUpgradeFromDevice(Device device)
        {
            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                object info = new DHDEV_UPGRADE_STATE_INFO();
                if (NETClient.QueryDevState(loginId, (int)EM_DEVSTATE.UPGRADE, ref info, typeof(DHDEV_UPGRADE_STATE_INFO), NetSDK.SDKInvokeWaitTime))
                {
                    //0 = No cloud update, 1 on the other hand
                    return ((DHDEV_UPGRADE_STATE_INFO)info).nState == 1 ? true : false;
                }
                else
                {
                    var error = HandleDeviceError(device);
                    logger.Error("Error checking for Cloud updates on device {0}. {1}:{2}", device.Name, error.ErrorCode, error.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Tells a logged-in device to run its own cloud upgrade. No buffer is needed, and a device
        /// without a login gives false.
        /// </summary>
        public bool StartFirmwareUpgradeFromDevice(Device device)
        {
            bool result = false;
            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
            {
                result = NETClient.ControlDevice(loginId, EM_CtrlType.CLOUD_UPGRADE, IntPtr.Zero, NetSDK.SDKInvokeWaitTime);
            }

            return result;
        }
    }
}
