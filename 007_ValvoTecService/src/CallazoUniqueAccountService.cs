/*
 * Runs the sign-on account's life cycle. GenerateUriRequest builds the authorize address with a
 * fresh state, StartListener waits on the redirect address for the browser and keeps the returned
 * code, and ExchangeToken trades that code for tokens through the guardian service. Tokens live in
 * the guardian service and are copied to and from the settings row by SaveTokens and LoadTokens.
 * TokenValidate checks them on demand and on the timer that StartTimedValidation starts. The
 * status is raised only when it changes, each outcome is also reported as feedback, and the
 * account's cloud devices are cached in _currentDevices.
 */
using Newtonsoft.Json;
using NLog;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Contracts;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Model.Guardian.Response;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// The single sign-on cloud account: the browser signs in at the sign-in server, which sends
    /// the grant back to a listener on this machine; the grant becomes tokens kept in the settings
    /// row, validated on a timer, and used to sync the account's devices.
    /// </summary>
    public class CallazoUniqueAccountService : ICallazoUniqueAccountService, ILocalUniqueAccountServiceContract
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IGuardianService _guardianService;
        private readonly Func<DatabaseContext> _contextFactory;
        private readonly ISystemSettingsService _systemSettingsService;
        private readonly ICallazoUniqueAccount _uniqueAccountReport;
        /// <summary>
        /// Starts as NotLinked and is changed only through SetStatus, so listeners hear each change
        /// once.
        /// </summary>
        private UniqueAccountConnectionStatus _status = UniqueAccountConnectionStatus.NotLinked;
        private DateTime _lastCheckedTime;
        private DateTime _lastFailedAuthenticationAttempt;
        /// <summary>
        /// The last device list read from the account; ReloadDevices replaces it, logout empties it
        /// and DeleteDevices trims it.
        /// </summary>
        private List<Result> _currentDevices = new List<Result>();
        /// <summary>
        /// The pending request: its State is compared with the browser's answer, and its Code holds
        /// the grant until ExchangeToken uses it.
        /// </summary>
        private Wso2Parameter _wso2Parameter;
        private HttpListener _listener;
        /// <summary>
        /// Runs TokenValidate repeatedly; the task it returns is not awaited, and TokenValidate
        /// catches its own exceptions.
        /// </summary>
        private Timer _validationTimer;

        public event EventHandler<UniqueAccountStatusChangeEventArgs> UniqueAccountStatusChanged;
        public event EventHandler<UniqueAccountFeedbackChangedArgs> UniqueAccountFeedbackChanged;

        public CallazoUniqueAccountService(IGuardianService guardianService, Func<DatabaseContext> contextFactory, ISystemSettingsService systemSettingsService, IReportIntegrationService reportIntegrationService, IRegistryService registryService)
        {
            _guardianService = guardianService;
            _contextFactory = contextFactory;
            _systemSettingsService = systemSettingsService;
            // The report helper is built here from the report and registry services.
            _uniqueAccountReport = new CallazoUniqueAccount(reportIntegrationService, registryService);
        }

        public UniqueAccountConnectionStatus GetUniqueAccountStatus() => _status;

        public DateTime GetLastCheckedTime() => _lastCheckedTime;

        public DateTime GetLastFailedAuthenticationAttempt() => _lastFailedAuthenticationAttempt;

        public List<Result> CurrentDevices() => _currentDevices;

        public string AccountEmail() => _guardianService.AccountLogin;

        public Wso2Parameter GenerateUriRequest()
        {
            // A new random state for each request; an answer carrying any other state is rejected
            // by StartListener.
            var state = Guid.NewGuid().ToString("N");
            _wso2Parameter = new Wso2Parameter
            {
                State = state,
                ClientId = CloudEndpoints.ClientId,
                RedirectURI = CloudEndpoints.RedirectUri,
                RequestUri = CloudEndpoints.Account + "oauth2/authorize?response_type=code&scope=openid&client_id=" + Uri.EscapeDataString(CloudEndpoints.ClientId)
                    + "&redirect_uri=" + Uri.EscapeDataString(CloudEndpoints.RedirectUri) + "&state=" + state
            };
            return _wso2Parameter;
        }

        public Task ReportCallazoUniqueAccountElasticSearch(string operation, string browserType = null)
        {
            // The report carries the account email and the installation id alongside the
            // operation.
            return _uniqueAccountReport.ReportCallazoUniqueAccountElasticSearch(operation, AccountEmail(), _systemSettingsService.GetInstallationId(), browserType);
        }

        public void StartTimedValidation()
        {
            // Disposing the previous timer first keeps only one validation timer running; the
            // first check comes after one full interval.
            _validationTimer?.Dispose();
            _validationTimer = new Timer(_ => TokenValidate(), null, _guardianService.TokenValidationTime, _guardianService.TokenValidationTime);
        }

        public void StopListener()
        {
            var listener = _listener;
            // The field is cleared before closing, so a later call finds nothing to close.
            _listener = null;
            if (listener != null && listener.IsListening)
            {
                listener.Close();
            }
        }

        /// <summary>
        /// The sign-in server forgets the refresh token; the browser's own session stays signed in.
        /// </summary>
        public async Task LogoutAccount()
        {
            try
            {
                var request = new RestRequest("oauth2/logout", Method.POST);
                // The logout request carries the refresh token as JSON; a failure is only logged,
                // and the local sign-out below goes on regardless.
                request.AddParameter("application/json", JsonConvert.SerializeObject(new LogoutRequest { refresh_token = _guardianService.RefreshToken }), ParameterType.RequestBody);
                var response = await new RestClient(CloudEndpoints.Account).ExecuteAsync(request);
                if (!response.IsSuccessful)
                {
                    logger.Warn("Logout not accepted by the sign-in server: {0}", (int)response.StatusCode);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error logging out");
            }
            _validationTimer?.Dispose();
            _validationTimer = null;
            // Because the tokens are cleared before SaveTokens, the settings row gets empty
            // strings and ContaCallazoStatus becomes false.
            _guardianService.Token = _guardianService.RefreshToken = _guardianService.AccountLogin = _guardianService.UserName = null;
            _currentDevices = new List<Result>();
            // Passing false leaves LastValidToken at its last validated time.
            SaveTokens(false);
            SetStatus(UniqueAccountConnectionStatus.NotLinked);
            OnFeedback(UniqueAccountFeedback.AccountLoggedOut);
        }

        /// <summary>
        /// After a password reset the sign-in page comes back without a grant, which is then not
        /// an error.
        /// </summary>
        public async Task<bool> ExchangeToken(bool resetPassword)
        {
            // A missing pending request counts as no grant.
            var code = _wso2Parameter?.Code;
            if (string.IsNullOrEmpty(code))
            {
                if (!resetPassword)
                {
                    OnFeedback(UniqueAccountFeedback.AuthorizationResponseError);
                }
                return false;
            }
            // The code is cleared before the exchange, so one grant is tried only once even if the
            // exchange fails.
            _wso2Parameter.Code = null;
            // Both the refresh-token request and the token check must answer 200; on success the
            // tokens are saved and the status becomes Linked.
            if (await _guardianService.GetRefreshToken(code) == HttpStatusCode.OK && await _guardianService.CheckToken() == HttpStatusCode.OK)
            {
                _lastCheckedTime = DateTime.Now;
                SaveTokens(true);
                SetStatus(UniqueAccountConnectionStatus.Linked);
                OnFeedback(UniqueAccountFeedback.AccountLoggedIn);
                return true;
            }
            _lastFailedAuthenticationAttempt = DateTime.Now;
            SetStatus(UniqueAccountConnectionStatus.AuthenticationFailed);
            OnFeedback(UniqueAccountFeedback.OAuthAuthorizationError);
            return false;
        }

        /// <summary>
        /// An expired token is refreshed once; the account must also be compatible with this
        /// version of the software.
        /// </summary>
        public async Task<bool> TokenValidate()
        {
            try
            {
                if (string.IsNullOrEmpty(_guardianService.Token))
                {
                    // Tokens are read from the settings row only when the guardian service holds
                    // none in memory.
                    LoadTokens();
                }
                if (string.IsNullOrEmpty(_guardianService.Token))
                {
                    SetStatus(UniqueAccountConnectionStatus.NotLinked);
                    return false;
                }
                var status = await _guardianService.CheckToken();
                // On a 401 answer one login through the guardian service is tried, and the token
                // is checked again only if that login answers 200.
                if (status == HttpStatusCode.Unauthorized && await _guardianService.Login() == HttpStatusCode.OK)
                {
                    status = await _guardianService.CheckToken();
                }
                _lastCheckedTime = DateTime.Now;
                if (status == HttpStatusCode.OK)
                {
                    SaveTokens(true);
                    // When the compatibility check fails, the result is SoftwareUpdateRequired
                    // feedback and false, and the status keeps its previous value.
                    if (!(bool)(await _guardianService.ValidateTokenCompatibilty())["status"])
                    {
                        OnFeedback(UniqueAccountFeedback.SoftwareUpdateRequired);
                        return false;
                    }
                    SetStatus(UniqueAccountConnectionStatus.Linked);
                    return true;
                }
                _lastFailedAuthenticationAttempt = _lastCheckedTime;
                // A 401 marks the stored authentication invalid and reports the token as expired;
                // any other status counts as a connection failure, so for example a 500 gives
                // AuthenticationFailed and ConnectionFailed.
                SetStatus(status == HttpStatusCode.Unauthorized ? UniqueAccountConnectionStatus.InvalidAuthentication : UniqueAccountConnectionStatus.AuthenticationFailed);
                OnFeedback(status == HttpStatusCode.Unauthorized ? UniqueAccountFeedback.DeviceRequestTokenExpired : UniqueAccountFeedback.ConnectionFailed);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error validating the account's token");
                // An exception sets AuthenticationFailed without any feedback.
                _lastFailedAuthenticationAttempt = DateTime.Now;
                SetStatus(UniqueAccountConnectionStatus.AuthenticationFailed);
            }
            return false;
        }

        /// <summary>
        /// Keeps the account's devices as CurrentDevices and gives each local device with the same
        /// serial number the cloud's device and channel names.
        /// </summary>
        public async Task<bool> ReloadDevices(bool isIsicImport = false)
        {
            try
            {
                var result = await _guardianService.GetVideoDevices(isIsicImport);
                if (!result.IsSucess)
                {
                    OnFeedback(UniqueAccountFeedback.GetDevicesFailed);
                    return false;
                }
                // A null results list from the account becomes an empty list, so HasDevice and the
                // lookups below never see null.
                _currentDevices = result.response.results ?? new List<Result>();
                using (var context = _contextFactory())
                {
                    // Only local devices with a serial number are compared, and the first cloud
                    // record whose serial matches case-insensitively wins.
                    foreach (var device in context.Device.Include(d => d.Channels).Where(d => d.SerialNumber != null).ToList())
                    {
                        var cloudDevice = _currentDevices.FirstOrDefault(r => string.Equals(r.serial_number, device.SerialNumber, StringComparison.OrdinalIgnoreCase));
                        if (cloudDevice?.data == null)
                        {
                            continue;
                        }
                        // A missing cloud name keeps the local one. Channels are matched by the
                        // cloud's order value as the channel number, and unknown numbers or
                        // unnamed channels are skipped.
                        device.Name = cloudDevice.data.name ?? device.Name;
                        foreach (var cloudChannel in cloudDevice.data.channels ?? new List<Model.Guardian.Response.Channel>())
                        {
                            var channel = device.GetChannelByNumber(cloudChannel.order);
                            if (channel != null && cloudChannel.name != null)
                            {
                                channel.Name = cloudChannel.name;
                            }
                        }
                    }
                    // All renames are saved in one SaveChanges on a fresh context from the
                    // factory.
                    context.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reloading the account's devices");
                OnFeedback(UniqueAccountFeedback.GetDevicesFailed);
                return false;
            }
        }

        public async Task<bool> CreateOrUpdateDevices(List<VideoDevicesRequest> deviceList, bool isDeviceUpdate = false)
        {
            var response = isDeviceUpdate ? await _guardianService.PutVideoDevices(deviceList) : await _guardianService.PostVideoDevices(deviceList);
            // The status entry of the answer is cast to bool, and the feedback reports export
            // success or failure either way.
            var success = (bool)response["status"];
            OnFeedback(success ? UniqueAccountFeedback.ExportSuccess : UniqueAccountFeedback.ExportFailed);
            return success;
        }

        /// <summary>
        /// Returns whether every device was deleted, and the device_id of each one that was not.
        /// </summary>
        public async Task<Tuple<bool, List<string>>> DeleteDevices(List<DeleteCallazoAccountVideoDevicesRequest> devices)
        {
            var response = await _guardianService.DeleteCallazoAccountVideoDevices(devices);
            var failed = (List<string>)response["failed"];
            // Cached devices are dropped only when they were asked for deletion and are not in the
            // failed list; for example, asking for A and B with B failed removes only A.
            _currentDevices.RemoveAll(r => devices.Any(d => d.device_id == r.device_id) && !failed.Contains(r.device_id));
            // Success needs both the status flag and an empty failed list.
            return Tuple.Create((bool)response["status"] && failed.Count == 0, failed);
        }

        public async Task<bool> ReconnectAccount()
        {
            // Reloads the tokens from the settings row even when some are in memory, then starts
            // the timer only when they validate.
            LoadTokens();
            var valid = await TokenValidate();
            if (valid)
            {
                StartTimedValidation();
            }
            return valid;
        }

        /// <summary>
        /// Reads the devices when none are known yet; when the account has one, the current status
        /// is raised again so listeners act on it.
        /// </summary>
        public async Task<bool> HasDevice()
        {
            if (!_currentDevices.Any())
            {
                // The reload's result is ignored; a failed reload leaves the list empty and the
                // answer false.
                await ReloadDevices();
            }
            var hasDevice = _currentDevices.Any();
            if (hasDevice)
            {
                // Raised directly, bypassing the change check in SetStatus.
                UniqueAccountStatusChanged?.Invoke(this, new UniqueAccountStatusChangeEventArgs(_status));
            }
            return hasDevice;
        }

        /// <summary>
        /// Waits for the browser to come back from the sign-in page and keeps the grant it brings
        /// when its state matches the request's.
        /// </summary>
        public async Task<HttpListenerContext> StartListener()
        {
            // Reuses the pending request so that the state checked matches the address the browser
            // was sent to; a new request is made when none exists.
            var parameters = _wso2Parameter ?? GenerateUriRequest();
            StopListener();
            // The field and the local variable share the listener, so StopListener can close it
            // while GetContextAsync waits; that ends the wait with an exception, which is caught
            // below.
            var listener = _listener = new HttpListener();
            try
            {
                // The redirect address is used as the prefix, so HttpListener needs it to end with
                // a slash.
                listener.Prefixes.Add(parameters.RedirectURI);
                listener.Start();
                var context = await listener.GetContextAsync();
                var query = context.Request.QueryString;
                // Only the first request is handled. A wrong state, an error parameter or a
                // missing code gives feedback and leaves Code unset, so a later ExchangeToken
                // finds no code.
                if (query["state"] != parameters.State)
                {
                    OnFeedback(UniqueAccountFeedback.InvalidStateError);
                }
                else if (!string.IsNullOrEmpty(query["error"]) || string.IsNullOrEmpty(query["code"]))
                {
                    OnFeedback(UniqueAccountFeedback.OAuthAuthorizationError);
                }
                else
                {
                    parameters.Code = query["code"];
                }
                // The browser always gets the same closing page, whatever the outcome.
                var page = Encoding.UTF8.GetBytes("<html><body>You can close this window and go back to the application.</body></html>");
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                return context;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Sign-in listener stopped");
                return null;
            }
            finally
            {
                // The listener is closed after that single request on every path.
                listener.Close();
            }
        }

        public void UpdateInstance(UniqueAccountConnectionStatus uniqueAccountStatus, DateTime timeCheck)
        {
            _lastCheckedTime = timeCheck;
            // Sets the check time and the status from outside; the event fires only if the status
            // differs.
            SetStatus(uniqueAccountStatus);
        }

        public void GetInstanceInfo()
        {
            Console.WriteLine("Unique account {0}: {1}, last checked {2}, last failed authentication {3}, {4} devices", AccountEmail(), _status, _lastCheckedTime, _lastFailedAuthenticationAttempt, _currentDevices.Count);
        }

        private void SetStatus(UniqueAccountConnectionStatus status)
        {
            // Setting the current status again raises nothing.
            if (_status != status)
            {
                _status = status;
                UniqueAccountStatusChanged?.Invoke(this, new UniqueAccountStatusChangeEventArgs(status));
            }
        }

        private void OnFeedback(UniqueAccountFeedback feedback)
        {
            UniqueAccountFeedbackChanged?.Invoke(this, new UniqueAccountFeedbackChangedArgs(feedback));
        }

        private void LoadTokens()
        {
            try
            {
                using (var context = _contextFactory())
                {
                    var settings = context.SystemSettings.FirstOrDefault();
                    _guardianService.Token = settings?.GuardianToken;
                    _guardianService.RefreshToken = settings?.GuardianRefreshToken;
                    _guardianService.AccountLogin = settings?.ValvoTecUserName;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reading the account's tokens");
            }
        }

        /// <summary>
        /// Writes the service's tokens and account to the settings row, and to the settings service's
        /// copy of it so readers of the row see them (a reload would throw away the settings being
        /// edited); whether an account is linked is kept there only.
        /// </summary>
        private void SaveTokens(bool validated)
        {
            try
            {
                using (var context = _contextFactory())
                {
                    // When there is no settings row yet, a default one is added so the tokens have
                    // somewhere to go.
                    var saved = context.SystemSettings.FirstOrDefault() ?? context.SystemSettings.Add(SystemSettings.GetDefaultSettings());
                    foreach (var settings in new[] { saved, _systemSettingsService.GetCurrentSettings() })
                    {
                        // Null tokens are stored as empty strings.
                        settings.GuardianToken = _guardianService.Token ?? "";
                        settings.GuardianRefreshToken = _guardianService.RefreshToken ?? "";
                        settings.ValvoTecUserName = _guardianService.AccountLogin ?? "";
                        if (validated)
                        {
                            // LastValidToken is stored in Unix seconds, taken from UTC.
                            settings.LastValidToken = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        }
                    }
                    context.SaveChanges();
                }
                // Set after saving, from whether a token is present; for example, it is false
                // right after logout.
                _systemSettingsService.GetCurrentSettings().ContaCallazoStatus = !string.IsNullOrEmpty(_guardianService.Token);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error saving the account's tokens");
            }
        }
    }
}
