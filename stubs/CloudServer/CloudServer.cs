// Stand-in for the cloud servers the services reach (sign-in, account device registry, user/password cloud, report endpoints): one in-memory HTTP server on 127.0.0.1 for one account.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace ValvoTec.Stubs.CloudServer
{
    /// <summary>
    /// Serves, under one base address: the sign-in pages and tokens (oauth2/), the account's
    /// devices (api/v1/), the user/password cloud (cloud/) and the report endpoints (report/).
    /// Only the configured account signs in; everything lives in memory.
    /// </summary>
    public class CloudServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _grants = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();
        private readonly HashSet<string> _accessTokens = new HashSet<string>();
        private readonly HashSet<string> _cloudTokens = new HashSet<string>();
        private readonly Dictionary<string, string> _verificationCodes = new Dictionary<string, string>();
        private readonly Random _random = new Random();

        public CloudServer(int port, string account, string password)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Account = account;
            Password = password;
            _listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }
        public string Account { get; }
        public string Password { get; private set; }
        public string MinVideoDevicesVersion { get; set; } = "1.0.0";
        public int MaxPageSize { get; set; } = 2;
        public int MaxUploadListSize { get; set; } = 2;

        /// <summary>
        /// The latest release of the client and of its survey, as the release server answers them
        /// (v1/version/SW/&lt;product&gt;/&lt;environment&gt;/latest); none until set.
        /// </summary>
        public JObject LatestRelease { get; set; }
        public JObject LatestSurvey { get; set; }

        /// <summary>
        /// The account's devices, as the device API shows them.
        /// </summary>
        public List<JObject> Devices { get; } = new List<JObject>();

        /// <summary>
        /// Documents received by the report endpoints, each as { path, body }.
        /// </summary>
        public List<JObject> Reports { get; } = new List<JObject>();

        /// <summary>
        /// The code drawn on the last verification image (a person would read it off the image).
        /// </summary>
        public string LastVerificationCode { get; private set; }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        var context = await _listener.GetContextAsync();
                        _ = Task.Run(() => Handle(context));
                    }
                    catch (Exception) when (!_listener.IsListening)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// Makes every access token given so far invalid, as when they expire; refresh tokens stay.
        /// </summary>
        public void ExpireAccessTokens()
        {
            lock (_lock)
            {
                _accessTokens.Clear();
            }
        }

        public void Dispose()
        {
            if (_listener.IsListening)
            {
                _listener.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                lock (_lock)
                {
                    Route(context.Request, body, response);
                }
            }
            catch (Exception ex)
            {
                Write(response, 500, new JObject { ["error"] = ex.Message });
            }
        }

        private void Route(HttpListenerRequest request, string body, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Trim('/');
            var method = request.HttpMethod;
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            var segments = path.Split('/');

            if (path == "oauth2/authorize" && method == "GET")
            {
                WriteLoginPage(response, 200, query, null);
            }
            else if (path == "oauth2/authorize" && method == "POST")
            {
                Authorize(HttpUtility.ParseQueryString(body), response);
            }
            else if (path == "oauth2/token" && method == "POST")
            {
                IssueTokens(HttpUtility.ParseQueryString(body), response);
            }
            else if (path == "oauth2/logout" && method == "POST")
            {
                var refreshToken = (string)JObject.Parse(body)["refresh_token"] ?? "";
                if (_refreshTokens.TryGetValue(refreshToken, out var accessToken))
                {
                    _refreshTokens.Remove(refreshToken);
                    _accessTokens.Remove(accessToken);
                }
                Write(response, 200, new JObject());
            }
            else if (path == "api/v1/compatibility" && method == "GET")
            {
                Write(response, 200, new JObject
                {
                    ["valvotec_min_version_compatibility"] = new JObject { ["video_devices"] = MinVideoDevicesVersion },
                    ["valvotec_api_max_page_size"] = MaxPageSize,
                    ["valvotec_api_upload_max_list_size"] = MaxUploadListSize
                });
            }
            else if (segments[0] == "api" && !_accessTokens.Contains(Bearer(request)))
            {
                Write(response, 401, new JObject { ["code"] = 401, ["msg"] = "Invalid or expired token" });
            }
            else if (path == "api/v1/users/me" && method == "GET")
            {
                // Every field except username is fixed here, whatever the account, where a real
                // account service reports the account's own join date and id.
                Write(response, 200, new JObject { ["date_joined"] = "2024-01-02T03:04:05Z", ["username"] = Account, ["user_id"] = "1", ["is_active"] = true });
            }
            else if (path == "api/v1/video-devices")
            {
                VideoDevices(method, query, body, response);
            }
            else if (path == "api/v1/video-devices/delete" && method == "POST")
            {
                var ids = JArray.Parse(body).Select(d => (string)d["device_id"]).ToList();
                var deleted = ids.Where(id => Devices.RemoveAll(d => (string)d["device_id"] == id) > 0).ToList();
                Write(response, 200, new JObject { ["deleted"] = new JArray(deleted), ["not_found"] = new JArray(ids.Except(deleted)) });
            }
            else if (segments.Length == 4 && path.StartsWith("api/v1/video-devices/") && method == "DELETE")
            {
                Write(response, Devices.RemoveAll(d => (string)d["device_id"] == segments[3]) > 0 ? 204 : 404, null);
            }
            else if (segments[0] == "cloud")
            {
                Cloud(request, segments, method, body, response);
            }
            else if (segments[0] == "report" && method == "POST" && (segments[1] == "elastic" || segments[1] == "installation"))
            {
                Reports.Add(new JObject { ["path"] = path, ["body"] = JObject.Parse(body) });
                Write(response, 201, new JObject());
            }
            else if (segments.Length == 6 && path.StartsWith("v1/version/SW/") && segments[5] == "latest" && method == "GET")
            {
                var release = segments[3].EndsWith("-PESQUISA") ? LatestSurvey : LatestRelease;
                Write(response, release == null ? 404 : 200, release ?? new JObject { ["error"] = "No release" });
            }
            else if (path == "report/received" && method == "GET")
            {
                Write(response, 200, new JArray(Reports));
            }
            else
            {
                Write(response, 404, new JObject { ["error"] = "No such resource" });
            }
        }

        private void Authorize(NameValueCollection form, HttpListenerResponse response)
        {
            var redirectUri = form["redirect_uri"];
            // The client_id field is never checked, and any absolute loopback redirect URI is
            // accepted, where an OAuth 2.0 server matches it against the client's registered
            // redirect URIs.
            if (!Uri.TryCreate(redirectUri, UriKind.Absolute, out var redirect) || !redirect.IsLoopback)
            {
                Write(response, 400, new JObject { ["error"] = "invalid_request" });
            }
            else if (form["username"] != Account || form["password"] != Password)
            {
                WriteLoginPage(response, 401, form, "Wrong user or password.");
            }
            else
            {
                var code = NewToken();
                _grants[code] = redirectUri;
                response.Redirect(redirectUri + "?code=" + code + "&state=" + Uri.EscapeDataString(form["state"] ?? ""));
                response.Close();
            }
        }

        private void IssueTokens(NameValueCollection form, HttpListenerResponse response)
        {
            var grantType = form["grant_type"];
            if (grantType == "authorization_code" && form["code"] != null && _grants.TryGetValue(form["code"], out var redirectUri) && redirectUri == form["redirect_uri"])
            {
                _grants.Remove(form["code"]);
            }
            else if (grantType == "refresh_token" && form["refresh_token"] != null && _refreshTokens.TryGetValue(form["refresh_token"], out var oldAccessToken))
            {
                _refreshTokens.Remove(form["refresh_token"]);
                _accessTokens.Remove(oldAccessToken);
            }
            else
            {
                Write(response, 400, new JObject { ["error"] = "invalid_grant" });
                return;
            }
            var accessToken = NewToken();
            var refreshToken = NewToken();
            _accessTokens.Add(accessToken);
            _refreshTokens[refreshToken] = accessToken;
            // The stated 3600-second lifetime is not enforced. An access token stays valid until
            // its refresh token is used, a logout revokes it, or ExpireAccessTokens clears every
            // access token.
            Write(response, 200, new JObject
            {
                ["access_token"] = accessToken,
                ["refresh_token"] = refreshToken,
                ["scope"] = "openid",
                ["token_type"] = "Bearer",
                ["expires_in"] = 3600
            });
        }

        private void VideoDevices(string method, NameValueCollection query, string body, HttpListenerResponse response)
        {
            if (method == "GET")
            {
                var found = Devices.Where(d => query["device_id"] == null || (string)d["device_id"] == query["device_id"]).ToList();
                var pageSize = Math.Max(1, Math.Min(MaxPageSize, int.TryParse(query["page_size"], out var size) ? size : MaxPageSize));
                var page = int.TryParse(query["page"], out var number) && number > 0 ? number : 1;
                string next = null;
                if (page * pageSize < found.Count)
                {
                    var nextQuery = HttpUtility.ParseQueryString(query.ToString());
                    nextQuery["page"] = (page + 1).ToString();
                    next = BaseUrl + "api/v1/video-devices?" + nextQuery;
                }
                Write(response, 200, new JObject
                {
                    ["count"] = found.Count,
                    ["next"] = next,
                    ["previous"] = null,
                    ["results"] = new JArray(found.Skip((page - 1) * pageSize).Take(pageSize))
                });
                return;
            }
            var devices = JArray.Parse(body).Cast<JObject>().ToList();
            if (devices.Count > MaxUploadListSize)
            {
                Write(response, 400, new JObject { ["error"] = "At most " + MaxUploadListSize + " devices per request" });
            }
            else if (method == "POST" && devices.Any(d => FindBySerial(d) != null))
            {
                Write(response, 409, new JObject { ["error"] = "Device already on the account" });
            }
            else if (method == "POST")
            {
                devices.ForEach(d => Devices.Add(Stamp(d, Guid.NewGuid().ToString())));
                Write(response, 201, new JArray(devices));
            }
            else if (method == "PUT" && devices.All(d => FindBySerial(d) != null))
            {
                devices.ForEach(d => Devices[Devices.IndexOf(FindBySerial(d))] = Stamp(d, (string)FindBySerial(d)["device_id"]));
                Write(response, 200, new JArray(devices));
            }
            else
            {
                Write(response, method == "PUT" ? 404 : 405, new JObject { ["error"] = method == "PUT" ? "Device not on the account" : "Method not allowed" });
            }
        }

        private void Cloud(HttpListenerRequest request, string[] segments, string method, string body, HttpListenerResponse response)
        {
            var session = request.Cookies["session"]?.Value;
            var json = body.TrimStart().StartsWith("{") ? JObject.Parse(body) : new JObject();
            var user = segments.Length > 2 && segments[1] == "users" ? Uri.UnescapeDataString(segments[2]) : null;
            var isAccount = string.Equals(user, Account, StringComparison.OrdinalIgnoreCase);

            if (segments[1] == "verification-code" && method == "GET")
            {
                if (session == null)
                {
                    session = NewToken();
                    response.SetCookie(new Cookie("session", session, "/"));
                }
                LastVerificationCode = _verificationCodes[session] = _random.Next(1000, 10000).ToString();
                response.ContentType = "image/png";
                var image = DrawCode(LastVerificationCode);
                response.OutputStream.Write(image, 0, image.Length);
                response.Close();
            }
            else if (segments[1] == "verification-code" && method == "POST")
            {
                Write(response, IsVerificationCode(session, (string)json["code"], false) ? 200 : 400, new JObject());
            }
            else if (segments.Length == 3 && user != null && method == "GET")
            {
                Write(response, isAccount ? 200 : 404, isAccount ? new JObject { ["username"] = Account } : new JObject { ["error"] = "No such user" });
            }
            else if (segments.Length == 4 && segments[3] == "password-reset" && method == "POST")
            {
                // A real cloud e-mails a reset link; here the request is only checked.
                Write(response, !isAccount ? 404 : IsVerificationCode(session, (string)json["verification_code"], true) ? 200 : 400, new JObject());
            }
            else if (segments.Length == 4 && segments[3] == "password" && method == "PUT")
            {
                var allowed = isAccount && (string)json["old_password"] == Password && IsVerificationCode(session, (string)json["verification_code"], true) && !string.IsNullOrEmpty((string)json["new_password"]);
                if (allowed)
                {
                    Password = (string)json["new_password"];
                }
                Write(response, allowed ? 200 : 400, new JObject());
            }
            else if (segments[1] == "login" && method == "POST")
            {
                var accepted = (string)json["username"] == Account && (string)json["password"] == Password;
                var token = accepted ? NewToken() : null;
                if (accepted)
                {
                    _cloudTokens.Add(token);
                }
                Write(response, accepted ? 200 : 401, accepted ? new JObject { ["token"] = token } : new JObject { ["error"] = "Wrong user or password" });
            }
            else if (segments[1] == "devices" && !_cloudTokens.Contains(Bearer(request)))
            {
                Write(response, 401, new JObject { ["error"] = "Not logged in" });
            }
            else if (segments[1] == "devices" && method == "GET")
            {
                Write(response, 200, new JArray(Devices));
            }
            else if (segments[1] == "devices" && method == "PUT")
            {
                var devices = JArray.Parse(body).Cast<JObject>().Select(d => Stamp(d, (string)d["device_id"] ?? Guid.NewGuid().ToString())).ToList();
                Devices.Clear();
                Devices.AddRange(devices);
                Write(response, 200, new JArray(Devices));
            }
            else
            {
                Write(response, 404, new JObject { ["error"] = "No such resource" });
            }
        }

        private bool IsVerificationCode(string session, string code, bool consume)
        {
            var valid = session != null && code != null && _verificationCodes.TryGetValue(session, out var expected) && expected == code;
            if (valid && consume)
            {
                _verificationCodes.Remove(session);
            }
            return valid;
        }

        private JObject FindBySerial(JObject device)
        {
            var serial = (string)device["serial_number"];
            return string.IsNullOrEmpty(serial) ? null : Devices.FirstOrDefault(d => string.Equals((string)d["serial_number"], serial, StringComparison.OrdinalIgnoreCase));
        }

        private static JObject Stamp(JObject device, string deviceId)
        {
            device["device_id"] = deviceId;
            device["modified_unix"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            return device;
        }

        private static string Bearer(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            return header.StartsWith("Bearer ") ? header.Substring(7) : "";
        }

        private static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        private static byte[] DrawCode(string code)
        {
            using (var bitmap = new Bitmap(120, 40))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 18))
            using (var stream = new MemoryStream())
            {
                graphics.Clear(Color.White);
                graphics.DrawString(code, font, Brushes.Black, 10, 5);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static void WriteLoginPage(HttpListenerResponse response, int status, NameValueCollection fields, string message)
        {
            string Hidden(string name) => "<input type=\"hidden\" name=\"" + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(fields[name]) + "\">";
            var page = "<html><body><form method=\"post\" action=\"/oauth2/authorize\">" + (message == null ? "" : "<p>" + message + "</p>")
                + Hidden("client_id") + Hidden("redirect_uri") + Hidden("state")
                + "<input name=\"username\"><input name=\"password\" type=\"password\"><button>Sign in</button></form></body></html>";
            Write(response, status, page, "text/html; charset=utf-8");
        }

        private static void Write(HttpListenerResponse response, int status, JToken body)
        {
            Write(response, status, body?.ToString(Formatting.None), "application/json");
        }

        private static void Write(HttpListenerResponse response, int status, string body, string contentType)
        {
            response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                response.ContentType = contentType;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }
    }
}
