/*
 * Reads and writes a device's port, DDNS, access-filter and e-mail settings by moving values
 * between the device's named config sections ("Web", "DVRIP", "DDNS", "AccessFilter", "Email") and
 * a NetworkSettings object. Each getter fetches the section with ConfigManagerGetConfig, checks it
 * with IsValidResult, and copies fields from params.table into a fresh NetworkSettings whose
 * IsValid flag tells the caller whether the data can be used. Each setter builds a JObject or
 * JArray from the NetworkSettings fields and passes it to ConfigManagerSetConfig, returning that
 * call's result. Every method catches exceptions, hands them to
 * logger.HandleDeviceSettingsException and reports failure as IsValid false or a false return, so
 * callers get no exceptions from these methods.
 */
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Utils;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Represents the Melnonex SDK adapter.
    /// Handles port configuration, DDNS settings, access filter settings, and email settings.
    /// </summary>
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Retrieves the DVRIP settings from the device.
        /// </summary>
        /// <param name="device">The device for which to retrieve the DVRIP settings.</param>
        /// <returns>The DVRIP settings for the specified device.</returns>
        public NetworkSettings GetDvripSettings(Device device)
        {
            var settings = new NetworkSettings();

            try
            {
                // Both sections are read before any validity check, so one unreadable section does
                // not stop the other from filling its part of the result.
                var configWeb = ConfigManagerGetConfig(device, "Web");
                var configDvrip = ConfigManagerGetConfig(device, "DVRIP");

                bool isConfigDvripValid = true;
                bool isConfigWebValid = true;

                if (!IsValidResult(configDvrip))
                {
                    isConfigDvripValid = false;
                }

                if (!IsValidResult(configWeb))
                {
                    isConfigWebValid = false;
                }

                // At least one of the configurations is valid
                if (isConfigWebValid || isConfigDvripValid)
                {
                    settings.IsValid = true;

                    if (isConfigDvripValid)
                    {
                        // These casts throw if a key is missing, which sends control to the catch
                        // block and turns the whole result invalid, even though the Web part may
                        // already be read.
                        settings.ConnectionMaxNumber = (int)configDvrip["params"]["table"]["MaxConnections"];
                        settings.ConnectionTcpPort = (int)configDvrip["params"]["table"]["TCPPort"];
                        settings.ConnectionUdpPort = (int)configDvrip["params"]["table"]["UDPPort"];
                    }

                    if (isConfigWebValid)
                    {
                        // A missing Port key gives 0 rather than an exception; SetDvripSettings
                        // treats 0 as "do not touch the Web section", so a read with no port
                        // writes back nothing for HTTP.
                        settings.ConnectionHttpPort = configWeb["params"]["table"]["Port"] != null ? (int)configWeb["params"]["table"]["Port"] : 0;
                    }
                }
                else
                {
                    settings.IsValid = false;
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                // IsValid may already be true when a cast fails partway, so it is reset here to
                // keep a half-filled result from being reported as usable.
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Sets the DVRIP settings for the specified device.
        /// </summary>
        /// <param name="device">The device to set the DVRIP settings for.</param>
        /// <param name="settings">The DVRIP settings to be applied.</param>
        /// <returns>True if the DVRIP settings are successfully set, otherwise false.</returns>
        public bool SetDvripSettings(Device device, NetworkSettings settings)
        {
            try
            {
                // The current DVRIP section is fetched first because its table is reused as the
                // base of the full message in the fallback path below.
                var configDvrip = ConfigManagerGetConfig(device, "DVRIP");

                // A missing or JSON-null table ends the call with false before anything is
                // written, since the fallback path could not build its message without it.
                if (!IsValidResultAndParams(configDvrip) || configDvrip["params"]["table"] == null || configDvrip["params"]["table"].Type == Newtonsoft.Json.Linq.JTokenType.Null)
                {
                    return false;
                }

                var dvripValues = new JObject
                {
                    { "MaxConnections", settings.ConnectionMaxNumber },
                    { "TCPPort", settings.ConnectionTcpPort },
                    { "UDPPort", settings.ConnectionUdpPort },
                };

                // The first attempt sends only the three changed keys.
                var isSetDvripSuccess = ConfigManagerSetConfig(device, "DVRIP", dvripValues);

                // When the short write fails, the fetched table is updated in place with the new
                // values and sent as a complete configManager.setConfig message through
                // SetDeviceConnectionConfigData, so keys the device holds but this code does not
                // set travel back unchanged.
                if (!isSetDvripSuccess)
                {
                    var jsonMessage = new JObject();
                    var table = configDvrip["params"]["table"];
                    table["TCPPort"] = settings.ConnectionTcpPort;
                    table["UDPPort"] = settings.ConnectionUdpPort;
                    table["MaxConnections"] = settings.ConnectionMaxNumber;

                    var paramsJson = new JObject
                    {
                        { "name", "DVRIP" },
                        { "table", table },
                    };

                    jsonMessage.Add("method", "configManager.setConfig");
                    // new JObject(paramsJson) builds a copy of paramsJson to use as the "params"
                    // value.
                    jsonMessage.Add("params", new JObject(paramsJson));
                    isSetDvripSuccess = SetDeviceConnectionConfigData(device, jsonMessage);
                }

                // An HTTP port of 0 means "leave the Web section alone"; only a non-zero port
                // writes Port and sets Enabled to true.
                if (settings.ConnectionHttpPort != 0)
                {
                    var httpValues = new JObject
                    {
                        { "Port", settings.ConnectionHttpPort },
                        { "Enabled", true },
                    };

                    var isSetHttpSuccess = ConfigManagerSetConfig(device, "Web", httpValues);

                    // With an HTTP port given, the call succeeds only when both the DVRIP write
                    // (short or fallback) and the Web write succeed.
                    return isSetDvripSuccess && isSetHttpSuccess;
                }

                return isSetDvripSuccess;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the DDNS settings from the device.
        /// </summary>
        /// <param name="device">The device from which to retrieve the DDNS settings.</param>
        /// <returns>The DDNS settings for the specified device.</returns>
        public NetworkSettings GetDdnsSettings(Device device)
        {
            var settings = new NetworkSettings();

            try
            {
                var configDDNS = ConfigManagerGetConfig(device, "DDNS");

                if (!IsValidResult(configDDNS))
                {
                    settings.IsValid = false;
                    return settings;
                }

                // IsValid is set before parsing so that the catch block can clear it again if any
                // entry fails to parse.
                settings.IsValid = true;
                settings.DdnsSettingsList = new List<DdnsSettings>();

                // The table is checked by its runtime type: a JArray holds one entry per DDNS
                // service, while any other token is read as a single entry.
                if (configDDNS["params"]["table"].GetType() == typeof(JArray))
                {
                    var containers = configDDNS["params"]["table"].Children();
                    foreach (var container in containers)
                    {
                        var ddns = new DdnsSettings();
                        {
                            // Address and HostName are both wrapped as IpAddressRange values; the
                            // setter sends DdnsDomainName.IpValue back as HostName for types other
                            // than Callazo.
                            ddns.DdnsIp = new IpAddressRange((string)container["Address"]);
                            ddns.IsDdnsActive = (bool)container["Enable"];
                            ddns.DdnsPort = (int)container["Port"];
                            ddns.DdnsDomainName = new IpAddressRange((string)container["HostName"]);
                            ddns.DdnsUser = (string)container["UserName"];
                            ddns.DdnsPassword = (string)container["Password"];
                            ddns.DdnsUpdateInterval = (int)container["KeepAlive"];
                            // Protocol is turned into a DdnsServerType through DdnsServerNameMap;
                            // a value the map cannot resolve ends in the catch block, and IsValid
                            // turns false.
                            ddns.DdnsServerType = DeviceSettingsMapper.DdnsServerNameMap[(string)container["Protocol"]];

                            // For Callazo the host name is also copied into DdnsCallazoDomain,
                            // which is the field SetDdnsSettings sends as HostName for that type.
                            if (ddns.DdnsServerType == DdnsServerType.Callazo)
                            {
                                ddns.DdnsCallazoDomain = (string)container["HostName"];
                                ddns.DdnsCallazoEmail = (string)container["EmailAddress"];
                            }
                        }

                        settings.DdnsSettingsList.Add(ddns);
                    }
                }
                else // for compatibility with multiple SDK versions, it also accepts JSON object (single) instead of array of JSON objects
                {
                    var ddns = new DdnsSettings();
                    // Same field mapping as the array branch, applied to the table itself, so the
                    // result still holds a list with one entry.
                    var container = configDDNS["params"]["table"];
                    {
                        ddns.DdnsIp = new IpAddressRange((string)container["Address"]);
                        ddns.IsDdnsActive = (bool)container["Enable"];
                        ddns.DdnsPort = (int)container["Port"];
                        ddns.DdnsDomainName = new IpAddressRange((string)container["HostName"]);
                        ddns.DdnsUser = (string)container["UserName"];
                        ddns.DdnsPassword = (string)container["Password"];
                        ddns.DdnsUpdateInterval = (int)container["KeepAlive"];
                        ddns.DdnsServerType = DeviceSettingsMapper.DdnsServerNameMap[(string)container["Protocol"]];

                        if (ddns.DdnsServerType == DdnsServerType.Callazo)
                        {
                            ddns.DdnsCallazoDomain = (string)container["HostName"];
                            // Both the single-object form and the array form read the e-mail
                            // from EmailAddress.
                            ddns.DdnsCallazoEmail = (string)container["EmailAddress"];
                        }
                    }

                    settings.DdnsSettingsList.Add(ddns);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Sets the Dynamic DNS (DDNS) settings for the specified device.
        /// </summary>
        /// <param name="device">The device to set the DDNS settings for.</param>
        /// <param name="settings">The DDNS settings to be applied.</param>
        /// <returns>True if the DDNS settings are successfully set, otherwise false.</returns>
        public bool SetDdnsSettings(Device device, NetworkSettings settings)
        {
            try
            {
                // Each DdnsSettings entry becomes one object in the array, in list order; an empty
                // list sends an empty array.
                var ddnsArray = new JArray();

                for (var i = 0; i < settings.DdnsSettingsList.Count; i++)
                {
                    var dDnsParam = new JObject();

                    dDnsParam.Add("Address", settings.DdnsSettingsList[i].DdnsIp.IpValue);
                    dDnsParam.Add("Enable", settings.DdnsSettingsList[i].IsDdnsActive);
                    dDnsParam.Add("Port", settings.DdnsSettingsList[i].DdnsPort);
                    dDnsParam.Add("Password", settings.DdnsSettingsList[i].DdnsPassword);
                    dDnsParam.Add("KeepAlive", settings.DdnsSettingsList[i].DdnsUpdateInterval);
                    // Protocol and Name carry the same value: the key in DdnsServerNameMap whose
                    // value is the entry's DdnsServerType, the reverse of the lookup
                    // GetDdnsSettings uses.
                    dDnsParam.Add("Protocol", DeviceSettingsMapper.GetKeyByValue(DeviceSettingsMapper.DdnsServerNameMap, settings.DdnsSettingsList[i].DdnsServerType));
                    dDnsParam.Add("Name", DeviceSettingsMapper.GetKeyByValue(DeviceSettingsMapper.DdnsServerNameMap, settings.DdnsSettingsList[i].DdnsServerType));

                    // DefaultHostName is always sent with Enable false; its HostName is set empty
                    // only in the Callazo and fallback branches, and is left out for Dyndns.
                    var defaultHostName = new JObject();
                    defaultHostName.Add("Enable", false);

                    if (settings.DdnsSettingsList[i].DdnsServerType == DdnsServerType.Callazo)
                    {
                        //if DDNS is "Callazo" type, the values "HostName" and "UserName" will still exist, but should be empty
                        defaultHostName.Add("HostName", "");
                        // For Callazo, UserName is sent empty and HostName carries
                        // DdnsCallazoDomain rather than DdnsDomainName.
                        dDnsParam.Add("UserName", "");

                        //aside of that, the actual data are sent in the values below
                        dDnsParam.Add("EmailAddress", settings.DdnsSettingsList[i].DdnsCallazoEmail);
                        dDnsParam.Add("HostName", settings.DdnsSettingsList[i].DdnsCallazoDomain);
                    }
                    else if (settings.DdnsSettingsList[i].DdnsServerType == DdnsServerType.Dyndns)
                    {
                        // Dyndns and the fallback branch send the same UserName, EmailAddress and
                        // HostName values; the two differ only in whether DefaultHostName gets a
                        // HostName key.
                        dDnsParam.Add("UserName", settings.DdnsSettingsList[i].DdnsUser);
                        dDnsParam.Add("EmailAddress", "");
                        dDnsParam.Add("HostName", settings.DdnsSettingsList[i].DdnsDomainName.IpValue);
                    }
                    else
                    {
                        defaultHostName.Add("HostName", "");
                        dDnsParam.Add("UserName", settings.DdnsSettingsList[i].DdnsUser);
                        dDnsParam.Add("EmailAddress", "");
                        dDnsParam.Add("HostName", settings.DdnsSettingsList[i].DdnsDomainName.IpValue);
                    }

                    dDnsParam.Add("DefaultHostName", defaultHostName);
                    ddnsArray.Add(dDnsParam);
                }

                // The whole array is written in one call, so the device's DDNS list is given as a
                // whole, not entry by entry.
                return ConfigManagerSetConfig(device, "DDNS", ddnsArray);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the access filter settings from the device.
        /// </summary>
        /// <param name="device">The device from which to retrieve the access filter settings.</param>
        /// <returns>The access filter settings for the specified device.</returns>
        public NetworkSettings GetAccessFilterSettings(Device device)
        {
            var settings = new NetworkSettings();

            try
            {
                var configAccessFilter = ConfigManagerGetConfig(device, "AccessFilter");

                if (!IsValidResult(configAccessFilter))
                {
                    settings.IsValid = false;
                    return settings;
                }

                // IsValid is set before parsing so that the catch block can clear it again if a
                // cast below fails.
                settings.IsValid = true;

                var valuesAccessFilter = configAccessFilter["params"]["table"];

                // A missing TrustList or BannedList gives an empty list instead of null; each
                // entry is a string passed to ParseIpRangeJson.
                settings.AllowedIpAddresses =
                    valuesAccessFilter["TrustList"] != null ?
                    (from container in valuesAccessFilter["TrustList"].Children() select ParseIpRangeJson((string)container)).ToList() :
                    new List<IpAddressRange>();

                settings.BlockedIpAddresses =
                    valuesAccessFilter["BannedList"] != null ?
                    (from container in valuesAccessFilter["BannedList"].Children() select ParseIpRangeJson((string)container)).ToList() :
                    new List<IpAddressRange>();

                settings.IsIpFilterActive = (bool)valuesAccessFilter["Enable"];
                // IsAllowedIp is true only when Type is exactly "TrustList"; any other value,
                // including a missing one, reads as false.
                settings.IsAllowedIp = (string)valuesAccessFilter["Type"] == "TrustList";
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Sets the access filter settings for the specified device.
        /// </summary>
        /// <param name="device">The device to set the access filter settings for.</param>
        /// <param name="settings">The access filter settings to be applied.</param>
        /// <returns>True if the access filter settings are successfully set, otherwise false.</returns>
        public bool SetAccessFilterSettings(Device device, NetworkSettings settings)
        {
            try
            {
                var valuesAccessFilter = new JObject();
                // new JArray(1) builds the one-element array [1] for BannedEnable and TrustEnable;
                // neither value depends on the settings.
                valuesAccessFilter.Add("BannedEnable", new JArray(1));
                // The lists are sent as the IpString of each range, in list order; an empty list
                // gives an empty array.
                valuesAccessFilter.Add("BannedList", new JArray(from ip in settings.BlockedIpAddresses select ip.IpString));
                valuesAccessFilter.Add("TrustEnable", new JArray(1));
                valuesAccessFilter.Add("TrustList", new JArray(from ip in settings.AllowedIpAddresses select ip.IpString));
                valuesAccessFilter.Add("Enable", settings.IsIpFilterActive);
                // Type is the inverse of the reading in GetAccessFilterSettings: IsAllowedIp true
                // gives "TrustList", false gives "BannedList".
                valuesAccessFilter.Add("Type", settings.IsAllowedIp ? "TrustList" : "BannedList");

                return ConfigManagerSetConfig(device, "AccessFilter", valuesAccessFilter);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        /// <summary>
        /// Retrieves the email settings from the device.
        /// </summary>
        /// <param name="device">The device from which to retrieve the email settings.</param>
        /// <returns>The email settings for the specified device.</returns>
        public NetworkSettings GetEmailSettings(Device device)
        {
            var settings = new NetworkSettings();

            try
            {
                var configEmail = ConfigManagerGetConfig(device, "Email");

                if (!IsValidResult(configEmail))
                {
                    settings.IsValid = false;
                    return settings;
                }

                // IsValid is set before parsing so that the catch block can clear it again if any
                // of the casts below fails.
                settings.IsValid = true;

                var valuesEmail = configEmail["params"]["table"];

                // The scalar fields are cast directly, so a missing key here raises an exception
                // and the whole result turns invalid through the catch block.
                settings.SmtpAddress = new IpAddressRange((string)valuesEmail["Address"]);
                settings.HasAttachment = (bool)valuesEmail["AttachEnable"];
                settings.SmtpInterval = (int)valuesEmail["SendInterv"];
                settings.SmtpPass = (string)valuesEmail["Password"];
                settings.SmtpPort = (int)valuesEmail["Port"];
                settings.SmtpSender = (string)valuesEmail["SendAddress"];
                settings.SmtpUser = (string)valuesEmail["UserName"];
                settings.IsSmtpAnonymous = (bool)valuesEmail["Anonymous"];
                settings.IsSmtpEnabled = (bool)valuesEmail["Enable"];
                settings.Subject = (string)valuesEmail["Title"];

                settings.SmtpRecipients = new List<string>();
                // Receivers that fail EmailUtils.IsEmailValid are dropped, so the list can be
                // shorter than the device's; without a Receivers key the list stays empty.
                if (valuesEmail["Receivers"] != null)
                {
                    var recipientsList = valuesEmail["Receivers"] != null ? valuesEmail["Receivers"].Children().ToList().Select(receiver => (string)receiver).ToList() : new List<string>();
                    settings.SmtpRecipients = recipientsList.Where(EmailUtils.IsEmailValid).ToList();
                }

                // TlsEnable is checked before SslEnable, so a device reporting both as true reads
                // as StartTls.
                if ((bool)valuesEmail["TlsEnable"])
                {
                    settings.CryptographyMethod = CryptographyMethodType.StartTls;
                }
                else if ((bool)valuesEmail["SslEnable"])
                {
                    settings.CryptographyMethod = CryptographyMethodType.Ssl;
                }
                else
                {
                    settings.CryptographyMethod = CryptographyMethodType.None;
                }

                // HealthReport is optional; without it the test-mail fields keep their defaults.
                if (valuesEmail["HealthReport"] != null)
                {
                    // The device value is divided by 60 with integer division, turning seconds
                    // into minutes and dropping any remainder: 150 reads as 2.
                    settings.SmtpTestEmailInterval = (int)valuesEmail["HealthReport"]["Interval"] / 60;
                    settings.IsSmtpTestEmail = (bool)valuesEmail["HealthReport"]["Enable"];
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }

            return settings;
        }

        /// <summary>
        /// Sets the email settings for the specified device.
        /// </summary>
        /// <param name="device">The device to set the email settings for.</param>
        /// <param name="settings">The email settings to be applied.</param>
        /// <returns>True if the email settings are successfully set, otherwise false.</returns>
        public bool SetEmailSettings(Device device, NetworkSettings settings)
        {
            try
            {
                var valuesEmail = new JObject();

                // SmtpAddress is sent as its IpValue, while the getter built it from the Address
                // string.
                valuesEmail.Add("Address", settings.SmtpAddress.IpValue);
                valuesEmail.Add("Anonymous", settings.IsSmtpAnonymous);
                valuesEmail.Add("AttachEnable", false); //Attach is currently unsupported, but the JSON value needs to be sent anyway
                valuesEmail.Add("Enable", settings.IsSmtpEnabled);

                JObject health = new JObject();
                health.Add("Enable", settings.IsSmtpTestEmail);
                // The interval is multiplied by 60, the reverse of the getter's division: 2
                // minutes is sent as 120.
                health.Add("Interval", settings.SmtpTestEmailInterval * 60);

                valuesEmail.Add("HealthReport", health);

                valuesEmail.Add("Password", settings.SmtpPass);
                valuesEmail.Add("Port", settings.SmtpPort);
                // Each recipient string becomes one element of the JSON array.
                valuesEmail.Add("Receivers", new JArray(settings.SmtpRecipients));
                valuesEmail.Add("SendAddress", settings.SmtpSender);
                valuesEmail.Add("SendInterv", settings.SmtpInterval);

                // Both SslEnable and TlsEnable are always sent, with at most one true, so the
                // getter's TLS-first check reads back the method that was set.
                if (settings.CryptographyMethod == CryptographyMethodType.StartTls)
                {
                    valuesEmail.Add("SslEnable", false);
                    valuesEmail.Add("TlsEnable", true);
                }
                else if (settings.CryptographyMethod == CryptographyMethodType.Ssl)
                {
                    valuesEmail.Add("SslEnable", true);
                    valuesEmail.Add("TlsEnable", false);
                }
                else
                {
                    valuesEmail.Add("SslEnable", false);
                    valuesEmail.Add("TlsEnable", false);
                }

                valuesEmail.Add("Title", settings.Subject);
                valuesEmail.Add("UserName", settings.SmtpUser);

                return ConfigManagerSetConfig(device, "Email", valuesEmail);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }
    }
}
