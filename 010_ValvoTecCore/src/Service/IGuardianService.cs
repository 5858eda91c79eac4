using ValvoTec.Model.Guardian;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Model.Guardian.Response;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for the cloud account API client; the token, refresh token and account properties
    /// hold session state shared by every request.
    /// </summary>
    public interface IGuardianService
    {
        /// <summary>
        /// Read-only, so the validation interval is set by the implementation and not by callers.
        /// </summary>
        int TokenValidationTime { get; }
        /// <summary>
        /// Settable limit applied to GET requests.
        /// </summary>
        int Max_get { get; set; }
        /// <summary>
        /// Settable limit applied to POST requests.
        /// </summary>
        int Max_post { get; set; }
        /// <summary>
        /// The last refresh token response kept by the client.
        /// </summary>
        RefreshTokenResponse TokenResponse { get; }
        /// <summary>
        /// Access token sent with requests; it can be replaced from outside, for example after a
        /// refresh.
        /// </summary>
        string Token { get; set; }
        /// <summary>
        /// Refresh token used to obtain a new access token.
        /// </summary>
        string RefreshToken { get; set; }
        /// <summary>
        /// Login of the cloud account in use.
        /// </summary>
        string AccountLogin { get; set; }
        /// <summary>
        /// Display name of the signed-in user.
        /// </summary>
        string UserName { get; set; }
        /// <summary>
        /// Identifier of this installation, sent with cloud requests and reports.
        /// </summary>
        string InstalationId { get; set; }

        /// <summary>
        /// Send a request to check if the token is valid.
        /// </summary>
        /// <returns></returns>
        Task<HttpStatusCode> CheckToken();

        /// <summary>
        ///  Send a request to validate the token service. Only after validation the service should be called, otherwise will not work
        /// </summary>
        /// <returns></returns>
        Task<Hashtable> ValidateTokenCompatibilty();

        /// <summary>
        /// Send a request to login with the provided account.
        /// </summary>
        /// <returns></returns>
        Task<HttpStatusCode> Login();

        /// <summary>
        /// Creates video devices on the cloud account; the returned hashtable carries the response
        /// fields.
        /// </summary>
        Task<Hashtable> PostVideoDevices(List<VideoDevicesRequest> body);

        /// <summary>
        /// Updates existing video devices on the cloud account.
        /// </summary>
        Task<Hashtable> PutVideoDevices(List<VideoDevicesRequest> body);

        /// <summary>
        /// Deletes one video device from the cloud account by its id.
        /// </summary>
        Task<Hashtable> DeleteVideoDevices(string id);

        /// <summary>
        /// Reads the account's video devices; the flag marks the read as part of an import.
        /// </summary>
        Task<VideoResult> GetVideoDevices(bool isIsicImport = false);

        /// <summary>
        /// Sends a usage report of the given type.
        /// </summary>
        void SendInformationElastic(Enums.ElasticType type);

        /// <summary>
        /// Reads a single video device by its cloud id.
        /// </summary>
        Task<VideoDevicesResponse> GetVideoDevicesById(string id);

        /// <summary>
        /// Exchanges an authorization code for tokens and returns the HTTP status of that exchange.
        /// </summary>
        Task<HttpStatusCode> GetRefreshToken(string Code);

        /// <summary>
        /// Deletes several account video devices in one request, one entry per id.
        /// </summary>
        Task<Hashtable> DeleteCallazoAccountVideoDevices(List<DeleteCallazoAccountVideoDevicesRequest> ids);

        /// <summary>
        /// Reads compatibility information from the service.
        /// </summary>
        Task<Compatibility> Compatibility();
    }
}
