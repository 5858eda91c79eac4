/*
 * Keeps one session with the access control server. AuthenticateAsync stores a bearer token that
 * SendAsync attaches to every picture and release request. StartWebSocketEvents opens the event
 * stream, signing in first when there is no token. Listen runs unawaited, reads whole messages and
 * hands each one to OnMessage, which fetches the picture, builds an AccessControlModel and raises
 * AccessControlLiveEvent. Logout also drops the token, so the next start signs in again.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model.AccessControl;
using ValvoTec.Model.Enums;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.LiveEvents.Enums;

namespace ValvoTec.Service
{
    /// <summary>
    /// Client of the access control server, with the user and password of the settings: a token
    /// from its login, pictures and door release over HTTP on ServerPort, and its events, one JSON
    /// AccessControlEventData a message, over a websocket on the same port. The routes are in the
    /// constants below.
    /// </summary>
    public class AccessControlService : IAccessControlService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The {0} slots are filled by string.Format with values passed through
        /// Uri.EscapeDataString, so an id or token with / or &amp; stays inside one part of the
        /// address.
        /// </summary>
        private const string LoginRoute = "api/login";
        private const string ImageRoute = "api/imagens/{0}";
        private const string ReleaseRoute = "api/pontos_acesso/{0}/liberar";
        private const string EventsRoute = "ws/eventos?token={0}";

        private readonly ISystemSettingsService _systemSettingsService;
        /// <summary>
        /// One client serves the whole life of the service; a request slower than 15 seconds
        /// throws, and each caller catches that and answers Failed, null or false.
        /// </summary>
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        /// <summary>
        /// Null until a login answers 200 and again after Logout; StartWebSocketEvents signs in
        /// only while it is null.
        /// </summary>
        private string _token;
        private ClientWebSocket _websocket;
        /// <summary>
        /// Its token is used both by the connect call and by Listen, so one Cancel stops both; each
        /// start replaces it along with the socket.
        /// </summary>
        private CancellationTokenSource _listening;
        private WebsocketListeningStatus _websocketStatus = WebsocketListeningStatus.Closed;
        private AccessControlStatus _accessControlStatus = AccessControlStatus.Inactive;

        public event EventHandler<LiveEventArgs> AccessControlLiveEvent;
        public event EventHandler WebsocketListeningChanged;
        public event EventHandler<AccessControlStatusChangedArgs> AccessControlStatusChanged;

        /// <summary>
        /// Only ServerAddress is read from the settings, once; WebPagePort and ServerPort stay null
        /// until set, so AllFieldsFulfilled is false until then.
        /// </summary>
        public AccessControlService(ISystemSettingsService systemSettingsService)
        {
            _systemSettingsService = systemSettingsService;
            ServerAddress = systemSettingsService.GetCurrentSettings().AccessControlServerIP;
        }

        public string ServerAddress { get; set; }
        public string WebPagePort { get; set; }
        public string ServerPort { get; set; }

        public bool IsWebsocketOpen => _websocket?.State == WebSocketState.Open;

        public WebsocketListeningStatus WebsocketStatus
        {
            get => _websocketStatus;
            // Compares before assigning, so setting the same value twice, such as Closed, raises
            // WebsocketListeningChanged only once.
            private set
            {
                if (_websocketStatus == value)
                    return;
                _websocketStatus = value;
                WebsocketListeningChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public AccessControlStatus AccessControlStatus
        {
            get => _accessControlStatus;
            private set
            {
                if (_accessControlStatus == value)
                    return;
                _accessControlStatus = value;
                AccessControlStatusChanged?.Invoke(this, new AccessControlStatusChangedArgs(value));
            }
        }

        private string BaseUrl => $"http://{ServerAddress}:{ServerPort}/";

        public bool AllFieldsFulfilled()
        {
            // Whitespace-only values count as missing, so "  " for a port fails the check.
            return !string.IsNullOrWhiteSpace(ServerAddress) && !string.IsNullOrWhiteSpace(WebPagePort) && !string.IsNullOrWhiteSpace(ServerPort);
        }

        public bool GetAccessControlServiceStatus()
        {
            // True only after a login answered 200, until a failed login, a 401 from SendAsync or
            // Logout.
            return AccessControlStatus == AccessControlStatus.Active;
        }

        public string GetAccessControlUser()
        {
            return _systemSettingsService.GetCurrentSettings().AccessControlUser;
        }

        /// <summary>
        /// Settings are read again on every call, so a changed user or password takes effect at the
        /// next sign-in.
        /// </summary>
        public async Task<AccessControlResponseStatus> AuthenticateAsync()
        {
            var settings = _systemSettingsService.GetCurrentSettings();
            if (!AllFieldsFulfilled() || string.IsNullOrEmpty(settings.AccessControlUser))
                return AccessControlResponseStatus.InvalidSettings;
            try
            {
                var body = JsonConvert.SerializeObject(new { username = settings.AccessControlUser, password = settings.AccessControlPassword });
                using (var response = await _httpClient.PostAsync(BaseUrl + LoginRoute, new StringContent(body, Encoding.UTF8, "application/json")))
                {
                    var status = Status(response.StatusCode);
                    if (status == AccessControlResponseStatus.Success)
                        _token = (string)JObject.Parse(await response.Content.ReadAsStringAsync())["token"];
                    // Any answer other than 200 marks the status Failed and leaves an earlier
                    // token in place; for example a 401 returns ExpiredToken with status Failed.
                    AccessControlStatus = status == AccessControlResponseStatus.Success ? AccessControlStatus.Active : AccessControlStatus.Failed;
                    return status;
                }
            }
            catch (Exception ex)
            {
                // Reached on timeouts, unreachable hosts and a login body that is not JSON; the
                // status is set to Failed either way.
                _logger.Error(ex, "Error signing in to the access control server {0}", ServerAddress);
                AccessControlStatus = AccessControlStatus.Failed;
                return AccessControlResponseStatus.Failed;
            }
        }

        /// <summary>
        /// Null when the picture cannot be had.
        /// </summary>
        public async Task<byte[]> HandleGetImage(string imageId)
        {
            // An event without a picture id returns here with no request made.
            if (string.IsNullOrEmpty(imageId))
                return null;
            try
            {
                // The id is escaped into the route, so "a/b" is requested as api/imagens/a%2Fb.
                using (var response = await SendAsync(HttpMethod.Get, string.Format(ImageRoute, Uri.EscapeDataString(imageId)), null))
                {
                    // A non-success answer gives null; a 401 has also marked the status Failed
                    // inside SendAsync.
                    return response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync() : null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error getting access control image {0}", imageId);
                return null;
            }
        }

        public async Task<bool> HandleReleaseAccess(AccessControlModel accessDevice)
        {
            try
            {
                // The device id and port number go in the JSON body as dispositivo_id and
                // num_porta, while the access point id goes in the route.
                var body = JsonConvert.SerializeObject(new { dispositivo_id = accessDevice.AccessDeviceID, num_porta = accessDevice.PortNumber });
                // A null AccessPointID is replaced by an empty string, which gives the route
                // api/pontos_acesso//liberar.
                using (var response = await SendAsync(HttpMethod.Post, string.Format(ReleaseRoute, Uri.EscapeDataString(accessDevice.AccessPointID ?? "")), body))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error releasing access point {0}", accessDevice.AccessPointID);
                return false;
            }
        }

        /// <summary>
        /// Signs in when there is no token yet; events then arrive until StopWebSocketEvents.
        /// </summary>
        public async Task<bool> StartWebSocketEvents()
        {
            // An open socket returns true with no new login and no new socket.
            if (IsWebsocketOpen)
                return true;
            // A failed sign-in returns false and leaves WebsocketStatus as it was.
            if (_token == null && await AuthenticateAsync() != AccessControlResponseStatus.Success)
                return false;
            try
            {
                WebsocketStatus = WebsocketListeningStatus.Connecting;
                _websocket = new ClientWebSocket();
                _listening = new CancellationTokenSource();
                await _websocket.ConnectAsync(new Uri($"ws://{ServerAddress}:{ServerPort}/" + string.Format(EventsRoute, Uri.EscapeDataString(_token))), _listening.Token);
                WebsocketStatus = WebsocketListeningStatus.Open;
                // Listen is async void and not awaited, so this returns true as soon as the
                // connection opens, and later receive errors show only through WebsocketStatus.
                Listen(_websocket, _listening.Token);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error opening the access control websocket");
                WebsocketStatus = WebsocketListeningStatus.WebsocketError;
                return false;
            }
        }

        public void StopWebSocketEvents()
        {
            // Cancelling first ends a pending ReceiveAsync; Listen then sees the cancellation and
            // returns without logging before the socket is disposed.
            _listening?.Cancel();
            _websocket?.Dispose();
            _websocket = null;
            // Closed is set here because a cancelled Listen returns without touching the status.
            WebsocketStatus = WebsocketListeningStatus.Closed;
        }

        public void Logout()
        {
            // The stream is stopped while the token is still held, and only then is the token
            // dropped and the status set to Inactive.
            StopWebSocketEvents();
            _token = null;
            AccessControlStatus = AccessControlStatus.Inactive;
        }

        private async void Listen(ClientWebSocket websocket, CancellationToken cancellationToken)
        {
            // One 16384-byte buffer is reused for every read; a longer message arrives over
            // several reads that are appended together.
            var buffer = new byte[16384];
            try
            {
                WebsocketStatus = WebsocketListeningStatus.Listening;
                // Stops when the socket leaves the Open state or when StopWebSocketEvents cancels.
                while (websocket.State == WebSocketState.Open && !cancellationToken.IsCancellationRequested)
                {
                    var message = new StringBuilder();
                    WebSocketReceiveResult result;
                    do
                    {
                        result = await websocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellationToken);
                        // Only result.Count bytes of each read are decoded, and reading repeats
                        // until EndOfMessage marks the last part.
                        message.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    }
                    while (!result.EndOfMessage);

                    // A Close frame ends the loop, and the status then becomes Closed.
                    if (result.MessageType == WebSocketMessageType.Close)
                        break;
                    // Messages are handled one at a time: the next receive waits until OnMessage
                    // and its picture fetch finish.
                    await OnMessage(message.ToString());
                }
                WebsocketStatus = WebsocketListeningStatus.Closed;
            }
            catch (Exception ex)
            {
                // A cancellation from StopWebSocketEvents is neither logged nor reported as an
                // error.
                if (cancellationToken.IsCancellationRequested)
                    return;
                _logger.Error(ex, "Error listening to access control events");
                // A WebSocketException gives WebsocketError; any other exception gives
                // GenericError.
                WebsocketStatus = ex is WebSocketException ? WebsocketListeningStatus.WebsocketError : WebsocketListeningStatus.GenericError;
            }
        }

        private async Task OnMessage(string message)
        {
            try
            {
                var data = JsonConvert.DeserializeObject<AccessControlEventData>(message);
                // Visitor is true when VisitorId is non-empty or VisitorLevelPerson is set. Status
                // is cast straight to the enum, and the ids become strings. The picture is fetched
                // before the event is raised, so a slow fetch delays the event and a failed one
                // leaves the picture null.
                var model = new AccessControlModel(
                    !string.IsNullOrEmpty(data.VisitorId) || data.VisitorLevelPerson,
                    Parse(data.CredentialType, CredentialType.Unknown),
                    (AcessControlStatusType)data.Status,
                    data.Special,
                    Parse(data.AccessDirection, AccessDirectionType.Unknown),
                    data.AccessPointName,
                    data.PersonName,
                    data.Detail,
                    data.AccessPointId.ToString(),
                    await HandleGetImage(data.ImageId),
                    data.Vehicle?.Plate,
                    data.DeviceId.ToString(),
                    data.PortNumber);
                // The event carries the server time turned into local time by EventDate.
                AccessControlLiveEvent?.Invoke(this, new LiveEventArgs(model, EventDate(data.EventDate), LiveEventsType.AccessControl));
            }
            catch (Exception ex)
            {
                // Bad JSON, or a null result that throws on first use, is logged with the raw
                // message and that event is dropped.
                _logger.Error(ex, "Error reading access control event {0}", message);
            }
        }

        private async Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, string body)
        {
            var request = new HttpRequestMessage(method, BaseUrl + route);
            // Every request carries the current token, so requests after Logout carry no valid
            // token.
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _token);
            if (body != null)
                request.Content = new StringContent(body, Encoding.UTF8, "application/json");
            var response = await _httpClient.SendAsync(request);
            // A 401 only marks the status Failed; the token is kept and the response still goes
            // back to the caller.
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                AccessControlStatus = AccessControlStatus.Failed;
            return response;
        }

        private static AccessControlResponseStatus Status(HttpStatusCode code)
        {
            // Only 200 counts as success, so 201 or 204 give UnexpectedStatusCode.
            switch (code)
            {
                case HttpStatusCode.OK:
                    return AccessControlResponseStatus.Success;
                case HttpStatusCode.BadRequest:
                    return AccessControlResponseStatus.BadRequest;
                case HttpStatusCode.Unauthorized:
                    return AccessControlResponseStatus.ExpiredToken;
                default:
                    return AccessControlResponseStatus.UnexpectedStatusCode;
            }
        }

        /// <summary>
        /// A number or a name of the enum, case aside.
        /// </summary>
        private static T Parse<T>(string value, T unknown) where T : struct
        {
            // A number gives that enum value even when no member is defined for it, so "7" gives
            // 7. Otherwise the name is matched ignoring case, and a null or unmatched string gives
            // unknown.
            return int.TryParse(value, out var number) ? (T)Enum.ToObject(typeof(T), number)
                : Enum.TryParse(value, true, out T parsed) ? parsed : unknown;
        }

        /// <summary>
        /// The server gives Unix time, in seconds or in milliseconds.
        /// </summary>
        private static DateTime EventDate(long value)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            // For example, 1700000000 is below the limit and is read as seconds, while
            // 1700000000000 is above it and is read as milliseconds; the UTC result is then
            // converted to local time.
            return (value > 100000000000L ? epoch.AddMilliseconds(value) : epoch.AddSeconds(value)).ToLocalTime();
        }
    }
}
