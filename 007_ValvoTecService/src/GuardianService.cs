/*
 * Talks to the cloud account API over REST. It gets and refreshes OAuth tokens, checks the token
 * and server compatibility, and reads, sends and deletes the account's video devices. Token and
 * InstalationId are shared state: once set, Execute adds them as headers to every call against
 * CloudEndpoints.Guardian, while RequestTokens posts to CloudEndpoints.Account without them.
 * ValidateTokenCompatibilty sets Max_get and Max_post, which GetVideoDevices and SendDevices use
 * as page and batch sizes. Most failures are logged and returned as 0, null, an empty VideoResult
 * or a status-false Hashtable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Model.Guardian.Response;

namespace ValvoTec.Service
{
    /// <summary>
    /// Client of the cloud account API. Results given as a Hashtable carry "status" (success),
    /// "isError" (its opposite), "statusCode" and "content" (the response body).
    /// </summary>
    public class GuardianService : IGuardianService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IIBCloudReportService _cloudReportService;

        public GuardianService(IIBCloudReportService cloudReportService)
        {
            _cloudReportService = cloudReportService;
        }

        /// <summary>
        /// Milliseconds between two validations of the token.
        /// </summary>
        public int TokenValidationTime => 5 * 60 * 1000;
        /// <summary>
        /// Page size for GetVideoDevices. It starts at 100 and is replaced by
        /// ValidateTokenCompatibilty only when the server reports a positive value.
        /// </summary>
        public int Max_get { get; set; } = 100;
        /// <summary>
        /// Batch size for SendDevices, replaced the same way from
        /// valvotec_api_upload_max_list_size.
        /// </summary>
        public int Max_post { get; set; } = 100;
        /// <summary>
        /// Holds the last successful token answer; only RequestTokens sets it.
        /// </summary>
        public RefreshTokenResponse TokenResponse { get; private set; }
        public string Token { get; set; }
        /// <summary>
        /// Login reads this, and every successful token request overwrites it with the server's new
        /// refresh token.
        /// </summary>
        public string RefreshToken { get; set; }
        public string AccountLogin { get; set; }
        public string UserName { get; set; }
        public string InstalationId { get; set; }

        public async Task<HttpStatusCode> CheckToken()
        {
            try
            {
                // On 200, the username in the body is copied into both AccountLogin and UserName;
                // on any other status they keep their old values.
                var response = await Execute(Method.GET, "api/v1/users/me");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    AccountLogin = UserName = JsonConvert.DeserializeObject<TokenResponse>(response.Content).username;
                }
                return response.StatusCode;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error checking the token");
                // Zero is not a defined HttpStatusCode, so callers can tell a thrown error apart
                // from a real answer from the server.
                return 0;
            }
        }

        public async Task<Hashtable> ValidateTokenCompatibilty()
        {
            var compatibility = await Compatibility();
            // The result is compatible only when the server answered and
            // VersionUtils.ValidateVersion accepts its minimum video_devices version.
            var compatible = compatibility != null && VersionUtils.ValidateVersion(compatibility.valvotec_min_version_compatibility?.video_devices);
            if (compatible)
            {
                // For example, a reported page size of 500 sets Max_get to 500, while 0 or a
                // negative value keeps the current 100.
                Max_get = compatibility.valvotec_api_max_page_size > 0 ? compatibility.valvotec_api_max_page_size : Max_get;
                Max_post = compatibility.valvotec_api_upload_max_list_size > 0 ? compatibility.valvotec_api_upload_max_list_size : Max_post;
            }
            // An unreachable server also yields UpgradeRequired, because Compatibility then
            // returns null; content is always null here.
            return Result(compatible, compatible ? HttpStatusCode.OK : HttpStatusCode.UpgradeRequired, null);
        }

        public Task<HttpStatusCode> Login()
        {
            // Without a refresh token, this answers Unauthorized and makes no network call.
            if (string.IsNullOrEmpty(RefreshToken))
            {
                return Task.FromResult(HttpStatusCode.Unauthorized);
            }
            return RequestTokens("refresh_token", "refresh_token", RefreshToken);
        }

        public Task<HttpStatusCode> GetRefreshToken(string Code)
        {
            return RequestTokens("authorization_code", "code", Code);
        }

        public Task<Hashtable> PostVideoDevices(List<VideoDevicesRequest> body)
        {
            return SendDevices(Method.POST, body);
        }

        public Task<Hashtable> PutVideoDevices(List<VideoDevicesRequest> body)
        {
            return SendDevices(Method.PUT, body);
        }

        public async Task<Hashtable> DeleteVideoDevices(string id)
        {
            // Escaping keeps characters such as '/' in the id from changing the request path.
            return Result(await Execute(Method.DELETE, "api/v1/video-devices/" + Uri.EscapeDataString(id)));
        }

        /// <summary>
        /// Besides the usual entries, the result has "failed": the device_id of each device not
        /// deleted.
        /// </summary>
        public async Task<Hashtable> DeleteCallazoAccountVideoDevices(List<DeleteCallazoAccountVideoDevicesRequest> ids)
        {
            var response = await Execute(Method.POST, "api/v1/video-devices/delete", ids);
            var result = Result(response);
            try
            {
                // On success, "failed" is the server's not_found list. On failure, every requested
                // device_id counts as failed. A body without not_found, or one that is not valid
                // JSON, throws and lands in the catch.
                result["failed"] = (bool)result["status"] ? JObject.Parse(response.Content)["not_found"].ToObject<List<string>>() : ids.Select(d => d.device_id).ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unreadable answer to deleting devices");
                // Status is forced to false even when the HTTP call itself succeeded, so callers
                // treat an unreadable answer as a failed delete.
                result["status"] = false;
                result["isError"] = true;
                result["failed"] = ids.Select(d => d.device_id).ToList();
            }
            return result;
        }

        /// <summary>
        /// Reads every page, Max_get devices at a time, into one response.
        /// </summary>
        public async Task<VideoResult> GetVideoDevices(bool isIsicImport = false)
        {
            var result = new VideoResult();
            try
            {
                // Only the first request carries page_size and import=true; later pages use the
                // next link exactly as the server returns it.
                var resource = "api/v1/video-devices?page_size=" + Max_get + (isIsicImport ? "&import=true" : "");
                while (resource != null)
                {
                    var response = await Execute(Method.GET, resource);
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        logger.Error("Reading the account's devices failed: {0} {1}", (int)response.StatusCode, response.Content);
                        // Any non-OK page discards the pages already read, and the caller gets a
                        // VideoResult with IsSucess false.
                        return new VideoResult();
                    }
                    var page = JsonConvert.DeserializeObject<VideoDevicesResponse>(response.Content);
                    if (result.response == null)
                    {
                        result.response = page;
                    }
                    else
                    {
                        // The first page serves as the container: later pages only add their
                        // results, and the other fields of the first page stay as they were.
                        result.response.results.AddRange(page.results);
                    }
                    resource = page.next;
                }
                // Next is cleared because the merged response already holds every page.
                result.response.next = null;
                result.IsSucess = true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reading the account's devices");
                result = new VideoResult();
            }
            return result;
        }

        public void SendInformationElastic(ElasticType type)
        {
            // The report task is discarded and not awaited, so its outcome never reaches the
            // caller.
            _ = _cloudReportService.ReportCallazoCloudElasticSearch(type.ToString(), AccountLogin, InstalationId);
        }

        public async Task<VideoDevicesResponse> GetVideoDevicesById(string id)
        {
            try
            {
                var response = await Execute(Method.GET, "api/v1/video-devices?device_id=" + Uri.EscapeDataString(id));
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<VideoDevicesResponse>(response.Content);
                }
                logger.Error("Reading device {0} failed: {1}", id, (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reading device {0}", id);
            }
            return null;
        }

        public async Task<Compatibility> Compatibility()
        {
            try
            {
                var response = await Execute(Method.GET, "api/v1/compatibility");
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return JsonConvert.DeserializeObject<Compatibility>(response.Content);
                }
                logger.Error("Reading compatibility failed: {0}", (int)response.StatusCode);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reading compatibility");
            }
            return null;
        }

        /// <summary>
        /// Posts a token request of the given grant and keeps the tokens it returns.
        /// </summary>
        private async Task<HttpStatusCode> RequestTokens(string grantType, string name, string value)
        {
            try
            {
                var request = new RestRequest("oauth2/token", Method.POST);
                request.AddParameter("grant_type", grantType);
                request.AddParameter(name, value);
                // Every grant sends the same client_id and redirect_uri from CloudEndpoints.
                request.AddParameter("client_id", CloudEndpoints.ClientId);
                request.AddParameter("redirect_uri", CloudEndpoints.RedirectUri);
                var response = await new RestClient(CloudEndpoints.Account).ExecuteAsync(request);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    logger.Error("Token request ({0}) refused: {1} {2}", grantType, (int)response.StatusCode, response.Content);
                    return response.StatusCode;
                }
                var tokens = JsonConvert.DeserializeObject<RefreshTokenResponse>(response.Content);
                // A 200 answer without an access_token counts as Unauthorized and leaves the
                // stored tokens untouched.
                if (string.IsNullOrEmpty(tokens?.access_token))
                {
                    return HttpStatusCode.Unauthorized;
                }
                // Token and RefreshToken are replaced only at this point, after a complete answer.
                TokenResponse = tokens;
                Token = tokens.access_token;
                RefreshToken = tokens.refresh_token;
                return HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error requesting tokens ({0})", grantType);
                return 0;
            }
        }

        /// <summary>
        /// Sends the devices Max_post at a time and stops at the first failure.
        /// </summary>
        private async Task<Hashtable> SendDevices(Method method, List<VideoDevicesRequest> body)
        {
            // Starting from a success result lets an empty list return OK without sending any
            // request.
            var result = Result(true, HttpStatusCode.OK, null);
            // For example, 250 devices with Max_post 100 go out as 100, 100 and 50. If the second
            // batch fails, the third is never sent and its result is the one returned.
            for (int i = 0; i < body.Count && (bool)result["status"]; i += Max_post)
            {
                result = Result(await Execute(method, "api/v1/video-devices", body.Skip(i).Take(Max_post).ToList()));
            }
            return result;
        }

        private async Task<IRestResponse> Execute(Method method, string resource, object body = null)
        {
            var request = new RestRequest(resource, method);
            // Each header is added only when its value is set, so token requests made before login
            // go out without Authorization.
            if (!string.IsNullOrEmpty(Token))
            {
                request.AddHeader("Authorization", "Bearer " + Token);
            }
            if (!string.IsNullOrEmpty(InstalationId))
            {
                request.AddHeader("Installation-Id", InstalationId);
            }
            if (body != null)
            {
                // The body is serialized with Json.NET and sent as the raw JSON request body.
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            }
            var response = await new RestClient(CloudEndpoints.Guardian).ExecuteAsync(request);
            // A transport error is only logged here; the response is still returned, and callers
            // judge it by its status code.
            if (response.ErrorException != null)
            {
                logger.Error(response.ErrorException, "{0} {1} failed", method, resource);
            }
            return response;
        }

        private static Hashtable Result(IRestResponse response)
        {
            // RestSharp's IsSuccessful is true only for a completed response with a 2xx status.
            return Result(response.IsSuccessful, response.StatusCode, response.Content);
        }

        private static Hashtable Result(bool success, HttpStatusCode statusCode, string content)
        {
            return new Hashtable { ["status"] = success, ["isError"] = !success, ["statusCode"] = statusCode, ["content"] = content };
        }
    }
}
