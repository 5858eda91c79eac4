/*
 * Builds and refreshes a device's alarm input and output channel lists, reconciles device identity
 * and channel data after login, and reads and writes device time and network settings over the
 * vendor SDK. Configuration is read as JSON through ConfigManagerGetConfig, and every reader
 * expects values under "params" and "table". Methods that need an SDK session look up the device's
 * login handle in deviceSDKIdMap, and GetDeviceTime opens a session first if the handle is
 * missing. UpdateMultiboxAlarmOutputState only updates the multibox outputs that
 * UpdateAlarmOutputAndInputLists has already created. Both methods must be given the same
 * localOutputs so that the output numbers match.
 */
using MoreLinq;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NetSDKCS;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        #region 
        #region 

        /// <summary>
        /// Rebuilds the input list from scratch and adds to the output list, with local channels
        /// first and multibox channels after them. The method does nothing when device is null.
        /// </summary>
        private void UpdateAlarmOutputAndInputLists(Device device, int localInputs, int localOutputs)
        {
            if (device != null)
            {
                // For a device that is not multibox-compatible, no local inputs or outputs are
                // created. The ExAlarmOut lookup below still runs for non-IPC devices, and its
                // numbering then starts at 0.
                if (!MultiboxCompatibilityUtil.IsDeviceCompatibleWithMultibox(device))
                {
                    localOutputs = 0;
                    localInputs = 0;
                }
                var listAlarmInputs = new List<AlarmChannel>();
                for (int i = 0; i < localInputs; i++)
                {
                    // Each local input reads its own "Alarm" config by channel index. An invalid
                    // reply leaves that input disabled instead of skipping it, so the list always
                    // holds localInputs entries.
                    JObject obj = ConfigManagerGetConfig(device, "Alarm", i);
                    bool alarmInputEnable = false;
                    if (IsValidResult(obj))
                    {
                        alarmInputEnable = obj["params"]["table"]["Enable"].Value<bool>();
                    }

                    // The number is i, it is not a multibox channel, its command number is -1, and
                    // it is marked as an input.
                    listAlarmInputs.Add(new AlarmChannel(device, i, alarmInputEnable, false, -1, true));
                }

                if (device.ListAlarmOutputs == null)
                {
                    device.ListAlarmOutputs = new List<AlarmChannel>();
                }

                // Existing outputs are kept, which preserves their state. A local output is added
                // only when no non-multibox entry with that number exists yet, so calling this
                // again creates no duplicates.
                for (int item = 0; item < localOutputs; item++)
                {
                    if (device.ListAlarmOutputs == null ||
                        !device.ListAlarmOutputs.Any(q => q.IsMultibox == false && q.Number == item))
                    {
                        var tempAlarm = new AlarmChannel(device, item, false, false, -1, false);
                        device.ListAlarmOutputs.Add(tempAlarm);
                    }
                }

                try
                {
                    device.ListAlarmInputs = listAlarmInputs;

                    // added alarm output(Port L. XXX) from multibox devices
                    if (device.Type != DeviceType.IPC)
                    {
                        // The -1 index requests the whole ExAlarmOut table, with one entry per
                        // multibox output command slot.
                        JObject tmp = ConfigManagerGetConfig(device, "ExAlarmOut", -1);
                        if (IsValidResult(tmp))
                        {
                            JToken table = tmp["params"]["table"];
                            int itemCounter = 0;
                            if (device.ListAlarmOutputs != null)
                            {
                                // Multibox outputs are dropped and rebuilt from the fresh table.
                                // Local outputs stay as they are.
                                device.ListAlarmOutputs.RemoveAll(x => x.IsMultibox == true);
                            }

                            // itemCounter advances for every table entry, including empty ones, so
                            // gaps are kept. For example, with localOutputs 2 and entries [A,
                            // empty, B], the outputs are numbered 2 and 4, with command numbers 0
                            // and 2.
                            foreach (JToken item in table)
                            {
                                if (item.HasValues)
                                {
                                    bool stateOfMultiboxAlarm = item["Mode"].Value<int>() == 1;
                                    // An output is on when its Mode is 1.
                                    var multiboxalarmoutputnumber = localOutputs + itemCounter;
                                    if (device.ListAlarmOutputs == null ||
                                        !device.ListAlarmOutputs.Any(q =>
                                            q.IsMultibox == true && q.Number == multiboxalarmoutputnumber &&
                                            q.MultiboxCommandNumber == itemCounter))
                                    {
                                        var tempAlarm = new AlarmChannel(device, multiboxalarmoutputnumber,
                                            stateOfMultiboxAlarm, true,
                                            itemCounter, false);
                                        device.ListAlarmOutputs.Add(tempAlarm);
                                    }
                                }

                                itemCounter++;
                            }

                            // List.Sort is not stable, so outputs with equal Multibox values may
                            // change their relative order.
                            device.ListAlarmOutputs.Sort(delegate(AlarmChannel x, AlarmChannel y)
                            {
                                return x.Multibox.CompareTo(y.Multibox);
                            });
                            // list of inputs was filled by new ID (localInputs + s)
                            device.ListAlarmOutputs.Where(t => t.MultiboxCommandNumber == 0 || 
                                t.MultiboxCommandNumber == 6 || 
                                t.MultiboxCommandNumber == 12 || 
                                t.MultiboxCommandNumber ==18).ForEach(multiboxOutput =>
                            {
                                // Each expansion box adds one output group of 6 command slots (0,
                                // 6, 12, 18) and 16 inputs. An output with command number 6 gives
                                // s = 6/6*16 = 16, so ids 16..31 are added on top of localInputs.
                                // MultiboxCommandNumber is used, not Number, so local outputs do
                                // not shift the box numbering.
                                for (var s = multiboxOutput.MultiboxCommandNumber / 6 * 16;
                                     s < multiboxOutput.MultiboxCommandNumber / 6 * 16 + 16; s++)
                                {
                                    // Each added input is flagged as multibox, and s is its
                                    // command number. The entries go into the same list instance
                                    // that was assigned to device.ListAlarmInputs above.
                                    listAlarmInputs.Add(new AlarmChannel(device, localInputs + s, false, true,
                                        s, true));
                                }
                            });
                            device.ListAlarmInputs = listAlarmInputs;
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.HandleException(e,
                        $"Failed to retrieve Alarm Output List for Device: {device.Name}|{device.Model}|{device.ProductName}|\n");
                    // On failure the device keeps whatever inputs had been collected. Because the
                    // list is shared, this can include multibox inputs that were added before the
                    // exception.
                    device.ListAlarmInputs = listAlarmInputs;
                }
            }
        }

        /// <summary>
        /// Refreshes only the on/off State of multibox outputs that already exist, using the same
        /// numbering as UpdateAlarmOutputAndInputLists (localOutputs + table index, with the
        /// command number equal to the index). Entries with no match are not created. Errors are
        /// logged and not thrown.
        /// </summary>
        private void UpdateMultiboxAlarmOutputState(Device device, int localOutputs)
        {
            try
            {
                // added alarm output(Port K. XXX) from multibox devices
                if (device.Type != DeviceType.IPC)
                {
                    JObject tmp = ConfigManagerGetConfig(device, "ExAlarmOut", -1);
                    if (IsValidResult(tmp))
                    {
                        JToken table = tmp["params"]["table"];
                        int itemCounter = 0;
                        // LINQ OrderBy is stable, so this chain sorts by Multibox, and entries
                        // with equal Multibox keep PositionInMultibox order.
                        device.ListAlarmOutputs = device.ListAlarmOutputs.OrderBy(x => x.PositionInMultibox)
                            .OrderBy(x => x.Multibox).ToList();
                        for (int i = 0; i < table.Count(); i++)
                        {
                            {
                                if (table[i].HasValues)
                                {
                                    // A Mode of 1 means the output is on. The value is written to
                                    // the first entry that matches on number and command slot.
                                    bool stateOfAlarm = table[i]["Mode"].Value<int>() == 1;
                                    var multiBoxNumber = localOutputs + itemCounter;
                                    if (device.ListAlarmOutputs != null && device.ListAlarmOutputs.Any(q =>
                                            q.IsMultibox &&
                                            q.Number == multiBoxNumber &&
                                            q.MultiboxCommandNumber == itemCounter))
                                    {
                                        // The state is written to the entry that matched.
                                        device.ListAlarmOutputs.First(q =>
                                            q.IsMultibox &&
                                            q.Number == multiBoxNumber &&
                                            q.MultiboxCommandNumber == itemCounter).State = stateOfAlarm;
                                    }
                                }
                            }

                            itemCounter++;
                        }

                        device.ListAlarmOutputs.Sort(delegate(AlarmChannel x, AlarmChannel y)
                        {
                            return x.Multibox.CompareTo(y.Multibox);
                        });

                        // The stable ordering is applied again, because the unstable Sort above
                        // may have mixed the PositionInMultibox order within a box.
                        device.ListAlarmOutputs = device.ListAlarmOutputs.OrderBy(x => x.PositionInMultibox).OrderBy(x => x.Multibox).ToList();
                    }
                }
            }
            catch (Exception e)
            {
                logger.HandleException(e,
                    $"Failed to retrieve Multibox Alarm Output List for Device: {device.Name}|{device.AddressPortOrSerialNumber}|{device.Model}|{device.ProductName}|\n");
            }
        }

        #endregion


        #region 
        /// <summary>
        /// Copies login-time device info onto the Device. It returns false, and changes nothing
        /// else, when the SDK serial cannot be accepted. When isSync is true, the channel rebuild,
        /// names, resolution and HTTP port are skipped unless the channel count has changed.
        /// </summary>
        private bool ModifyDevice(Device device, NET_DEVICEINFO_Ex deviceInfo, bool isSync)
        {
            // Encoding and decoding as ASCII turns any non-ASCII characters into '?'. The trailing
            // NUL padding is then trimmed and the result is upper-cased, so it can be compared
            // with the stored value.
            string serial =
                Encoding.ASCII.GetString(
                    Encoding.ASCII.GetBytes(deviceInfo.sSerialNumber)).TrimEnd('\0').ToUpper();
            // A serial is accepted only when it is non-empty and either no serial is stored yet or
            // it equals the stored one. An empty SDK serial is rejected as well.
            if ((string.IsNullOrEmpty(device.SerialNumber) || serial == device.SerialNumber) &&
                !string.IsNullOrEmpty(serial))
            {
                device.SerialNumber = serial;
                device.NeedToSave = true;
            }
            else
            {
                logger.Warn("The serial number returned from the sdk is different from the previous serial number. Device Id: {0}",
                    device.Id);
                return false;
            }

            device.AlarmInputs = deviceInfo.nAlarmInPortNum;
            device.AlarmOutputs = deviceInfo.nAlarmOutPortNum;
            device.VideoInputs = deviceInfo.nChanNum;
            device.VideoOutputs = deviceInfo.nDiskNum;

            // Channels must exist before their names, resolution and HTTP port are set, because
            // those steps work on the channel list.
            if (!isSync || device.Channels.Count != deviceInfo.nChanNum)
            {
                CreateOrUpdateDeviceChannels(device, deviceInfo.nChanNum);
                UpdateDeviceChannelsName(device);

                SetChannelsResolution(device);
                SetDeviceHttpPort(device);
            }

            // The model is refreshed on every call. A device reported as an NVR but having a
            // single channel is then reclassified as an IPC.
            SetDeviceModel(device);
            // Detect Hibrid or IPC as NVR
            if (device.Type == DeviceType.NVR && device.Channels.Count == 1)
            {
                device.Type = DeviceType.IPC;
            }

            // A MAC address is only fetched when none is stored. It comes from the network
            // settings' physical address, which may itself come from the IPv6 link-local address.
            if (string.IsNullOrWhiteSpace(device.MacAddress))
            {
                var settings = GetNetworkSettings(device);
                device.MacAddress = settings.LinkLocalAddress;
            }
            return true;
        }

        /// <summary>
        /// Stores the web port from GetWebSettings and flags the device for saving.
        /// </summary>
        private void SetDeviceHttpPort(Device device)
        {
            int httpPort = GetWebSettings(device);
            device.HttpPort = httpPort;
            device.NeedToSave = true;
        }

        /// <summary>
        /// Sets the model from the DeviceType string in the version settings and flags the device
        /// for saving.
        /// </summary>
        private void SetDeviceModel(Device device)
        {
            string model = GetVersionSettings(device).DeviceType;
            device.Model = model;
            device.NeedToSave = true;
        }

        /// <summary>
        /// Sends one ICMP echo with the default Ping timeout. A PingException gives false, while
        /// other exceptions pass through after the Ping is disposed in finally.
        /// </summary>
        private bool PingHost(string nameOrAddress)
        {
            bool pingable = false;
            Ping pinger = null;
            try
            {
                pinger = new Ping();
                PingReply reply = pinger.Send(nameOrAddress);
                pingable = reply?.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                // Discard PingExceptions and return false;
            }
            finally
            {
                pinger?.Dispose();
            }
            return pingable;
        }

        /// <summary>
        /// Compares the device clock with the local clock, allowing up to 15 minutes either way.
        /// For example, a device 10 minutes ahead counts as correct, while one 20 minutes behind
        /// gives an absolute difference of 20 and counts as wrong. The clock is corrected only when
        /// shouldFix is true.
        /// </summary>
        public bool CheckDeviceTime(Device device, bool shouldFix)
        {
            DateTime localTime = DateTime.Now;
            DateTime deviceTime = GetDeviceTime(device);
            // GetDeviceTime returns the default date (year 1) for a null device. That case is
            // reported as correct and no fix is attempted.
            if (deviceTime.Year == 1 && deviceTime.Month == 1 && deviceTime.Day == 1)
            {
                return true;
            }

            TimeSpan timeDifference = deviceTime.Subtract(localTime);
            bool isTimeCorrect = Math.Abs(timeDifference.TotalMinutes) <= TimeSpan.FromMinutes(15).TotalMinutes;
            // The non-short-circuit & evaluates both flags, and the result is the same as with &&.
            if (shouldFix & !isTimeCorrect)
            {
                SynchronizeDeviceTime(device);
            }
            return isTimeCorrect;
        }

        /// <summary>
        /// Only checks whether a non-zero login handle is stored for the id. No network request is
        /// made. A missing key leaves srcId at 0, which gives false.
        /// </summary>
        public bool PingDevice(long Id)
        {
            deviceSDKIdMap.TryGetValue(Id, out nint srcId);
            if (srcId == (nint)0)
                return false; //Device is OFFLINE

            return true; //Device is ONLINE
        }

        /// <summary>
        /// Sets the device clock to the local machine time, but only when a login handle exists.
        /// Success is recorded as a TimeSynchronization event, failure is logged as a warning, and
        /// exceptions go to the settings exception handler.
        /// </summary>
        public void SynchronizeDeviceTime(Device device)
        {
            try
            {
                if (deviceSDKIdMap.TryGetValue(device.Id, out nint loginID))
                {
                    DateTime osTime = DateTime.Now;
                    if (!NetSDKClass.SetupDeviceTime(loginID, osTime))
                        logger.Warn<nint>("Could not synchronize time for device with id {0}", loginID);
                    else
                        LogEventFactory.LogEventInfo(EventType.TimeSynchronization, osTime.ToString("yyyy/MM/dd HH:mm:ss"), device.Name, "");
                    
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device);
            }
        }

        /// <summary>
        /// Runs the per-device synchronization for each entry in _connectedDevices.
        /// </summary>
        public void SynchronizeDeviceTime()
        {
            foreach (KeyValuePair<nint, Device> item in _connectedDevices)
            {
                SynchronizeDeviceTime(item.Value);
            }
        }

        /// <summary>
        /// Returns the device's current time, blocking for at most about 5 seconds on the query.
        /// When the query fails or times out, it estimates the time from the last known offset
        /// between this machine and the device.
        /// </summary>
        public DateTime GetDeviceTime(Device device)
        {
            var minDatePossibleToReturn = new DateTime(1753, 1, 1);
            DateTime dateTime = default(DateTime);
            if (device != null)
            {
                try
                {
                    // Task.WaitAll blocks the caller until the connection attempt finishes.
                    // Success is then judged only by whether a handle appears in the map.
                    if (!deviceSDKIdMap.ContainsKey(device.Id))
                    {
                        Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
                    }

                    if (deviceSDKIdMap.TryGetValue(device.Id, out nint loginID))
                    {
                        bool queryResult = false;
                        NET_TIME netQueryTime = new NET_TIME();

                        int waitTimeout = 5000;
                        var tokenSource = new CancellationTokenSource();
                        var token = tokenSource.Token;
                        // The query runs on a worker task with a 1000 value passed to the SDK,
                        // while the caller waits up to 5000 ms. The out parameter writes into the
                        // captured netQueryTime, so the caller sees the result after the task
                        // completes.
                        var task = Task.Factory.StartNew(
                            () => NetSDKClass.CLIENT_QueryDeviceTime(loginID, out netQueryTime, 1000),
                            token
                        );

                        // Cancelling the token after the wait has timed out does not stop a
                        // delegate that is already running. The query simply counts as failed.
                        if (!task.Wait(waitTimeout, token))
                        {
                            tokenSource.Cancel();
                            queryResult = false;
                        }
                        else
                        {
                            queryResult = task.Result;
                        }

                        task.Dispose();
                        if (queryResult)
                        {
                            // An invalid date from a successful query falls back to local time.
                            // Only a valid date updates the stored offset.
                            dateTime = netQueryTime.IsValidDate()
                                            ? netQueryTime.ToDateTime()
                                            : DateTime.Now;
                            if (netQueryTime.IsValidDate())
                            {
                                // The offset is machine time minus device time. For example, a
                                // device 3 minutes behind stores +3 minutes.
                                device.DifferenceBetweenMachineAndDevice =
                                    DateTime.Now.Subtract(netQueryTime.ToDateTime());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e, "GetDeviceTime error for device {0}:{1}", device.Id, device.Name);
                }
                // A failed query leaves the default date, which is below the minimum, so the
                // result becomes Now minus the stored offset. With a +3 minute offset, that is 3
                // minutes before local time.
                dateTime = dateTime < minDatePossibleToReturn ? DateTime.Now.Subtract(device.DifferenceBetweenMachineAndDevice) : dateTime;
            }

            return dateTime;
        }

        /// <summary>
        /// Reads the IPv4 "Network" config and then the optional "IPv6" config for the default
        /// interface. Any exception is logged and the result is marked invalid. IpVersion is set to
        /// IPv6 only when there is no IPv4 address and there is an IPv6 address, and otherwise it
        /// is IPv4.
        /// </summary>
        public NetworkSettings GetNetworkSettings(Device device)
        {
            var settings = new NetworkSettings();
            try
            {
                var config = ConfigManagerGetConfig(device, "Network", -1);
                if (!IsValidResult(config))
                {
                    settings.IsValid = false;
                    return settings;
                }

                settings.IsValid = true;
                // The DefaultInterface value names the per-interface object inside the table, and
                // every later lookup uses that name as its key.
                settings.DefaultInterface = config["params"]["table"]["DefaultInterface"].Value<string>();
                settings.IpMode = config["params"]["table"][settings.DefaultInterface]["DhcpEnable"].Value<bool>() ? IpModeType.Dhcp : IpModeType.Static;
                string ipV4 = config["params"]["table"][settings.DefaultInterface]["IPAddress"].Value<string>();
                settings.IpDevice = new IpAddressRange(ipV4);
                string mask = config["params"]["table"][settings.DefaultInterface]["SubnetMask"].Value<string>();
                settings.IpMask = new IpAddressRange(mask);
                string gateway = config["params"]["table"][settings.DefaultInterface]["DefaultGateway"].Value<string>();
                settings.IpGateway = new IpAddressRange(gateway);
                // Both DNS entries are read by index. A list with fewer than two entries throws,
                // and the catch then marks the settings invalid.
                string primaryDnsString = config["params"]["table"][settings.DefaultInterface]["DnsServers"][0].Value<string>();
                settings.PrimaryDns = new IpAddressRange(primaryDnsString);
                string secondaryDnsString = config["params"]["table"][settings.DefaultInterface]["DnsServers"][1].Value<string>();
                settings.SecondaryDns = new IpAddressRange(secondaryDnsString);
                // PhysicalAddress is optional. When it is missing, it stays null here and is
                // derived below from the IPv6 link-local address.
                settings.LinkLocalAddress = config["params"]["table"][settings.DefaultInterface]["PhysicalAddress"] != null ? config["params"]["table"][settings.DefaultInterface]["PhysicalAddress"].Value<string>() : null;
                
                // Every IPv6 field is optional and falls back to an empty IpAddressRange or an
                // empty string. When the whole IPv6 config is unavailable, all IPv6 fields are set
                // to those empty values.
                config = ConfigManagerGetConfig(device, "IPv6", -1);
                if (IsValidResult(config))
                {
                    JToken ipV6String = config["params"]["table"][settings?.DefaultInterface]["IPAddress"];
                    if (ipV6String != null)
                        settings.IpDeviceV6 = new IpAddressRange(ipV6String.Value<string>());
                    else
                        settings.IpDeviceV6 = new IpAddressRange();

                    JToken llAddressV6 = config["params"]["table"][settings.DefaultInterface]["LinkLocalAddress"];
                    if (llAddressV6 != null)
                        settings.LinkLocalAddressV6 = llAddressV6.Value<string>();
                    else
                        settings.LinkLocalAddressV6 = string.Empty;

                    JToken ipGatewayV6String = config["params"]["table"][settings.DefaultInterface]["DefaultGateway"];
                    if (ipGatewayV6String != null)
                        settings.IpGatewayV6 = new IpAddressRange(ipGatewayV6String.Value<string>());
                    else
                        settings.IpGatewayV6 = new IpAddressRange();

                    JToken dnsV6 = config["params"]["table"][settings.DefaultInterface]["DnsServers"];
                    if (dnsV6 != null)
                    {
                        if (dnsV6.Count() > 0 && dnsV6[0] != null)
                            settings.PrimaryDnsV6 = new IpAddressRange(dnsV6[0].Value<string>());
                        else
                            settings.PrimaryDnsV6 = new IpAddressRange();

                        if (dnsV6.Count() > 1 && dnsV6[1] != null)
                            settings.SecondaryDnsV6 = new IpAddressRange(dnsV6[1].Value<string>());
                        else
                            settings.SecondaryDnsV6 = new IpAddressRange();
                    }
                    else
                    {
                        settings.PrimaryDnsV6 = new IpAddressRange();
                        settings.SecondaryDnsV6 = new IpAddressRange();
                    }

                    // The MAC address is derived from the IPv6 link-local address only when the
                    // IPv4 config gave no PhysicalAddress.
                    if (settings.LinkLocalAddress == null)
                    {
                        settings.LinkLocalAddress = MacAddressUtil.ConvertLinkLocalToMac(settings.LinkLocalAddressV6);
                    }
                }
                else
                {
                    settings.IpDeviceV6 = new IpAddressRange();
                    settings.LinkLocalAddressV6 = string.Empty;
                    settings.IpGatewayV6 = new IpAddressRange();
                    settings.PrimaryDnsV6 = new IpAddressRange();
                    settings.SecondaryDnsV6 = new IpAddressRange();
                }

                // Pentru a nu schimba protocolul setam IP_V4 daca nu exista adresa IP V6
                settings.IpVersion = string.IsNullOrEmpty(settings.IpDevice.IpValue) && !string.IsNullOrEmpty(settings.IpDeviceV6.IpValue) ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException<NetworkSettings>(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Writes either the IPv4 or the IPv6 settings, chosen by settings.IpVersion. The "Network"
        /// config is fetched first in both cases, so a device that cannot return it gets false even
        /// for an IPv6 change. Exceptions are logged and return false.
        /// </summary>
        public bool SetNetworkSettings(Device device, NetworkSettings settings)
        {
            try
            {
                JObject configV4 = ConfigManagerGetConfig(device, "Network", -1);
                if (!IsValidResult(configV4))
                {
                    return false;
                }

                if (settings.IpVersion == AddressFamily.InterNetwork)
                {
                    // The top-level object sends DefaultInterface, both DNS servers and an empty
                    // Hostname. The interface-level object carries the address fields and is
                    // stored under the interface's name.
                    var primaryConfig = new JObject();
                    primaryConfig.Add("DefaultInterface", settings.DefaultInterface);
                    primaryConfig.Add("DnsServers", new JArray(settings.PrimaryDns.IpValue, settings.SecondaryDns.IpValue));
                    primaryConfig.Add("Hostname", "");

                    var secondaryConfig = new JObject();
                    secondaryConfig.Add("DefaultGateway", settings.IpGateway.IpValue);
                    secondaryConfig.Add("DhcpEnable", settings.IpMode == IpModeType.Dhcp);
                    secondaryConfig.Add("DnsServers", new JArray(settings.PrimaryDns.IpValue, settings.SecondaryDns.IpValue));
                    secondaryConfig.Add("Enable", true);
                    secondaryConfig.Add("IPAddress", settings.IpDevice.IpValue);
                    secondaryConfig.Add("SubnetMask", settings.IpMask.IpValue);

                    var newNetworkConfig = secondaryConfig;

                    // The new interface object is passed to AddMissingParams together with the
                    // device's current interface object from the fetched table.
                    newNetworkConfig = AddMissingParams(configV4["params"]["table"][settings.DefaultInterface],
                        newNetworkConfig);

                    primaryConfig.Add(settings.DefaultInterface, newNetworkConfig);
                    var b = ConfigManagerSetConfig(device, "Network", primaryConfig, -1);
                    // When the partial write fails for a reason other than the SDK error tested by
                    // IsNetworkError, the full fetched config is written instead through
                    // SetDeviceConfigData, with only the interface object replaced. A network
                    // error returns false without a second attempt.
                    if (!b)
                    {
                        if (!IsNetworkError())
                        {
                            configV4["params"]["table"][settings.DefaultInterface] = newNetworkConfig;
                            b = SetDeviceConfigData(device, "Network", configV4, -1);
                        }
                    }
                    return b;
                }
                else
                {
                    // The IPv6 path sends DNS servers, Enable and the interface object. It returns
                    // false when the IPv6 config cannot be read, and it has no fallback write.
                    var configV6 = ConfigManagerGetConfig(device, "IPv6", -1);
                    if (IsValidResult(configV6))
                    {
                        var primaryConfig = new JObject();
                        primaryConfig.Add("DnsServers", new JArray(settings.PrimaryDnsV6.IpValue, settings.SecondaryDnsV6.IpValue));
                        primaryConfig.Add("Enable", true);

                        var secondaryConfig = new JObject();
                        secondaryConfig.Add("DefaultGateway", settings.IpGatewayV6.IpValue);
                        secondaryConfig.Add("DhcpEnable", settings.IpMode == IpModeType.Dhcp);
                        secondaryConfig.Add("DnsServers", new JArray(settings.PrimaryDnsV6.IpValue, settings.SecondaryDnsV6.IpValue));
                        secondaryConfig.Add("IPAddress", settings.IpDeviceV6.IpValue);
                        secondaryConfig.Add("LinkLocalAddress", settings.LinkLocalAddressV6);

                        var newIpV6Config = secondaryConfig;
                        newIpV6Config = AddMissingParams(configV6["params"]["table"][settings.DefaultInterface],
                            newIpV6Config);
                        primaryConfig.Add(settings.DefaultInterface, newIpV6Config);


                        return ConfigManagerSetConfig(device, "IPv6", primaryConfig, -1);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException<NetworkSettings>(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Checks whether the SDK's last error equals one fixed code. SetNetworkSettings uses this
        /// to decide whether to skip its fallback write.
        /// </summary>
        public bool IsNetworkError()
        {
            return NetSDKClass.CLIENT_GetLastError() == -0x7ffffffe;
        }
        #endregion
        #endregion
    }
}
