/*
 * Converts between the local Device model and the request and response entries used for the cloud
 * device list. ToRequest flattens a device and its channels into a request, and ToDevice rebuilds
 * a detached Device from a result. The account password links the two directions: ToRequest uses
 * it to encrypt the device password and ToDevice uses it to decrypt, so a round trip needs the
 * same account password on both sides. Enums travel as their names and are read back through
 * Parse, which falls back to a default on missing or unknown text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Model.Guardian.Response;
using Channel = ValvoTec.Model.Devices.Channel;

namespace ValvoTec.Service
{
    /// <summary>
    /// Turns devices into the cloud's device entries and back. Device passwords travel encrypted
    /// with the account password, as the device export does.
    /// </summary>
    internal static class CloudDeviceMapper
    {
        /// <summary>
        /// Null serial number and address are sent as empty strings, and an empty or null password
        /// is sent as null instead of being encrypted. The connection method maps InternetEasy to
        /// p2p, Ip to ipv4 and anything else to automatic. Every channel carries the device's group
        /// name, which is null when the device has no group.
        /// </summary>
        public static VideoDevicesRequest ToRequest(Device device, string accountPassword)
        {
            return new VideoDevicesRequest
            {
                type = device.Type.ToString(),
                serial_number = device.SerialNumber ?? "",
                data = new Model.Guardian.Request.Data
                {
                    name = device.Name,
                    model = device.Model,
                    manufacturer = device.Manufacturer.ToString(),
                    browser_type = device.BrowserType.ToString(),
                    connection_method = (device.ConnectionMethod == DeviceConnectionMethod.InternetEasy ? Model.Guardian.Request.Connection.p2p
                        : device.ConnectionMethod == DeviceConnectionMethod.Ip ? Model.Guardian.Request.Connection.ipv4 : Model.Guardian.Request.Connection.automatic).ToString(),
                    username = device.UserName,
                    password = string.IsNullOrEmpty(device.Password) ? null : Convert.ToBase64String(PasswordUtils.EncryptXmlPassword(device.Password, accountPassword)),
                    ipv4 = device.Address ?? "",
                    service_port = device.Port,
                    http_port = device.HttpPort,
                    web_port = device.WebPort,
                    compatibility_mode = device.CompatibilityMode,
                    connections = new Model.Guardian.Request.Connections
                    {
                        is_main_ip_enabled = device.IsMainIPEnabled,
                        is_ddns_enabled = device.IsDomainEnabled,
                        is_cloud_enabled = device.IsCallazoCloudEnabled,
                        is_extra_ip_enabled = device.IsAlternativeIPEnabled
                    },
                    extra_ip = device.ExtraIp?.Select(e => e.Ip).ToList(),
                    channels = device.Channels?.Select(c => new Model.Guardian.Request.Channel { index = c.Id, name = c.Name, order = c.Number, group_name = device.DeviceGroup?.Name }).ToList()
                }
            };
        }

        /// <summary>
        /// Not an exact inverse of ToRequest. The connection texts ipv4, ipv6 and ddns all give Ip,
        /// while automatic and any unknown text give Both. Channels keep only their name and order;
        /// index and group name are dropped.
        /// </summary>
        public static Device ToDevice(Result result, string accountPassword)
        {
            // A result without data still yields a device, with every data-derived field at its
            // default.
            var data = result.data ?? new Model.Guardian.Response.Data();
            // Address uses main_ip and falls back to ddns when main_ip is null or empty. Missing
            // connection flags read as false, and missing channels become an empty list.
            var device = new Device
            {
                Device_id = result.device_id,
                SerialNumber = result.serial_number,
                Type = Parse(result.type, DeviceType.Unknown),
                Name = data.name,
                Model = data.model,
                BrowserType = Parse(data.browser_type, DeviceBrowserType.InternetExplorer),
                ConnectionMethod = data.connection_method == "p2p" ? DeviceConnectionMethod.InternetEasy
                    : data.connection_method == "ipv4" || data.connection_method == "ipv6" || data.connection_method == "ddns" ? DeviceConnectionMethod.Ip : DeviceConnectionMethod.Both,
                UserName = data.username,
                Address = string.IsNullOrEmpty(data.main_ip) ? data.ddns : data.main_ip,
                DomainAddress = data.ddns,
                Port = data.service_port,
                HttpPort = data.http_port,
                WebPort = data.web_port,
                CompatibilityMode = data.compatibility_mode,
                IsMainIPEnabled = data.connections?.is_main_ip_enabled ?? false,
                IsDomainEnabled = data.connections?.is_ddns_enabled ?? false,
                IsCallazoCloudEnabled = data.connections?.is_cloud_enabled ?? false,
                IsAlternativeIPEnabled = data.connections?.is_extra_ip_enabled ?? false,
                Channels = data.channels?.Select(c => new Channel { Name = c.name, Number = c.order }).ToList() ?? new List<Channel>()
            };
            // Manufacturer is set after construction so that Device's own initial value serves as
            // the fallback when the text is missing or unknown.
            device.Manufacturer = Parse(data.manufacturer, device.Manufacturer);
            // ExtraIp is never left null, even when the result has no extra addresses.
            device.ExtraIp = data.extra_ip?.Select(ip => new ExtraIp { Ip = ip }).ToList() ?? new List<ExtraIp>();
            if (!string.IsNullOrEmpty(data.password))
            {
                // Convert.FromBase64String throws on text that is not Base64, and that exception
                // leaves ToDevice.
                device.Password = PasswordUtils.DecryptXmlPassword(Convert.FromBase64String(data.password), accountPassword, null);
            }
            return device;
        }

        /// <summary>
        /// Enum.TryParse here is case-sensitive and also accepts numeric text. A null or unmatched
        /// value returns the fallback; for example, a null type gives DeviceType.Unknown.
        /// </summary>
        private static T Parse<T>(string value, T fallback) where T : struct
        {
            return Enum.TryParse(value, out T parsed) ? parsed : fallback;
        }
    }
}
