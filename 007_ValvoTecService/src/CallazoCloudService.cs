/*
 * Talks to the cloud's REST endpoints through one RestSharp client whose cookie container carries
 * the session between calls. Simple calls go through IsAccepted and report only whether the status
 * was successful. Import and export first log in for a bearer token, then read or replace the
 * account's device list, mapping each cloud record to or from a Device with the account password.
 * Every request passes through Execute, which adds the token and the JSON body and logs transport
 * errors without throwing them.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Guardian.Response;

namespace ValvoTec.Service
{
    /// <summary>
    /// Client of the cloud account reached with user name and password. Import and export answer
    /// null when the account or the server refuses.
    /// </summary>
    public class CallazoCloudService : ICallazoCloudService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        // Its cookies keep the session that ties a verification code to the calls that check it.
        private readonly RestClient _client = new RestClient(CloudEndpoints.Cloud) { CookieContainer = new CookieContainer() };

        public async Task<Image> GetVerificationCode()
        {
            try
            {
                // The image bytes are read only on a 200 answer; any other status, or bytes the
                // image decoder rejects, gives null.
                var response = await Execute(Method.GET, "cloud/verification-code");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return Image.FromStream(new MemoryStream(response.RawBytes));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error getting the verification code");
            }
            return null;
        }

        public Task<bool> VerificationCodeCheck(string verificationCode)
        {
            return IsAccepted(Method.POST, "cloud/verification-code", new { code = verificationCode });
        }

        public Task<bool> IsExistingUser(string username)
        {
            // The user name is escaped because it becomes part of the path; any successful status
            // counts as an existing user.
            return IsAccepted(Method.GET, "cloud/users/" + Uri.EscapeDataString(username));
        }

        public Task<bool> ResetUserPassword(string username, string verificationCode)
        {
            return IsAccepted(Method.POST, "cloud/users/" + Uri.EscapeDataString(username) + "/password-reset", new { verification_code = verificationCode });
        }

        public async Task<bool> CheckUserPassword(string username, string password)
        {
            // The password counts as correct when the login returns a token; a refused login or an
            // error gives false.
            return await Login(username, password) != null;
        }

        public Task<bool> ModifyUserPassword(string username, string oldPassword, string newPassword, string verificationCode)
        {
            return IsAccepted(Method.PUT, "cloud/users/" + Uri.EscapeDataString(username) + "/password", new { old_password = oldPassword, new_password = newPassword, verification_code = verificationCode });
        }

        public async Task<List<Device>> ImportDevices(string username, string password)
        {
            try
            {
                var token = await Login(username, password);
                // A refused login skips the device read and the method returns null, as it also
                // does when the read fails.
                var devices = token == null ? null : await GetDevices(token);
                return devices?.Select(d => CloudDeviceMapper.ToDevice(d, password)).ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error importing devices from the cloud");
                return null;
            }
        }

        /// <summary>
        /// Merging keeps the cloud's other devices; without it the cloud list becomes the given
        /// devices. Returns the devices the cloud holds afterwards.
        /// </summary>
        public async Task<List<Device>> ExportDevices(string username, string password, bool shouldMerge, List<Device> devices)
        {
            try
            {
                var token = await Login(username, password);
                if (token == null)
                {
                    return null;
                }
                // The given devices come first in the upload, as request objects mapped with the
                // account password.
                var upload = devices.Select(d => (object)CloudDeviceMapper.ToRequest(d, password)).ToList();
                if (shouldMerge)
                {
                    var existing = await GetDevices(token);
                    // A failed read while merging returns null before anything is written, leaving
                    // the cloud list as it was.
                    if (existing == null)
                    {
                        return null;
                    }
                    // Cloud records that match none of the given devices are appended unchanged,
                    // so a local device replaces its cloud twin instead of being added beside it.
                    upload.AddRange(existing.Where(r => !devices.Any(d => IsSameDevice(d, r))));
                }
                var response = await Execute(Method.PUT, "cloud/devices", upload, token);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    logger.Error("Cloud refused the export: {0} {1}", (int)response.StatusCode, response.Content);
                    return null;
                }
                // The answer body is taken as the cloud's resulting device list.
                return JsonConvert.DeserializeObject<List<Result>>(response.Content).Select(d => CloudDeviceMapper.ToDevice(d, password)).ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error exporting devices to the cloud");
                return null;
            }
        }

        private static bool IsSameDevice(Device device, Result cloudDevice)
        {
            // Serial numbers match case-insensitively. Otherwise the address must equal the
            // record's main_ip (or its ddns when main_ip is null) and the port must equal its
            // service_port. An empty serial or address never matches, and a record without data
            // can't match by address because the address is non-empty.
            return (!string.IsNullOrEmpty(device.SerialNumber) && string.Equals(device.SerialNumber, cloudDevice.serial_number, StringComparison.OrdinalIgnoreCase))
                || (!string.IsNullOrEmpty(device.Address) && device.Address == (cloudDevice.data?.main_ip ?? cloudDevice.data?.ddns) && device.Port == cloudDevice.data.service_port);
        }

        /// <summary>
        /// Returns the session token, or null when the account is refused.
        /// </summary>
        private async Task<string> Login(string username, string password)
        {
            try
            {
                var response = await Execute(Method.POST, "cloud/login", new { username, password });
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // The token is read from the token field of the JSON body; a 200 answer
                    // without that field gives null.
                    return JObject.Parse(response.Content).Value<string>("token");
                }
                logger.Warn("Cloud login of {0} refused: {1}", username, (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error logging in to the cloud");
            }
            return null;
        }

        private async Task<List<Result>> GetDevices(string token)
        {
            var response = await Execute(Method.GET, "cloud/devices", null, token);
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<List<Result>>(response.Content);
            }
            logger.Error("Reading the cloud's devices failed: {0}", (int)response.StatusCode);
            return null;
        }

        private async Task<bool> IsAccepted(Method method, string resource, object body = null)
        {
            var response = await Execute(method, resource, body);
            // IsSuccessful is true only for 2xx answers that completed; transport errors give
            // false.
            return response.IsSuccessful;
        }

        private async Task<IRestResponse> Execute(Method method, string resource, object body = null, string token = null)
        {
            var request = new RestRequest(resource, method);
            if (token != null)
            {
                request.AddHeader("Authorization", "Bearer " + token);
            }
            if (body != null)
            {
                // The body is serialized with Newtonsoft and sent as application/json.
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }
            var response = await _client.ExecuteAsync(request);
            if (response.ErrorException != null)
            {
                // Transport errors are logged and the response is still returned, so callers
                // decide by its status code.
                logger.Error(response.ErrorException, "{0} {1} failed", method, resource);
            }
            return response;
        }
    }
}
