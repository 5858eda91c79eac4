/*
 * Holds process-wide version and environment state and queries the release service for the newest
 * application and device firmware versions. CheckSoftwareVersion fetches the application release
 * record and caches its raw body. GetRemoteVersion parses that body into a Version, and
 * GetLastestVersionChangelog reads the cached body later, so a changelog exists only after a
 * successful check. GetLatestDeviceVersion and HasNewerFirmwareVersion deal with device firmware,
 * whose versions are dates, and use DateTime.MinValue for unknown. The other members read
 * constants, registry values and flags that callers change through the Set methods.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using NLog;
using RestSharp;
using ValvoTec.Core.Enums;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ValvoTec.Core.Utils
{
    public static class VersionUtils
    {
        /// <summary>
        /// Starts true; SetEnvironment is the only code here that changes it, and IsProdAPI exposes
        /// it.
        /// </summary>
        private static bool IS_PROD_API = true;
        /// <summary>
        /// Both logging flags start off and change only through SetSdkLogStatus and
        /// SetVideoDiagnosisLoggingStatus; because they are static, each setting applies to the
        /// whole process.
        /// </summary>
        private static bool _enableSdkLog = false;
        private static bool _videoDiagnosisLoggingEnabled = false;

        /// <summary>
        /// This is a constant, so IsBeta and every branch on it, such as the address choice in
        /// CheckSoftwareVersion and SetCronosSearch, are fixed at build time.
        /// </summary>
        private const bool IS_BETA = false;

        private const bool IS_CALLAZO_ACCOUNT = true;

        /// <summary>
        /// The local version that ValidateVersion compares a back-end version against, exposed
        /// through Version.
        /// </summary>
        private const string VERSION_IMPORT = "1.2.1";

        private const string VERSION_DEFENSE_IMPORT = "1.0.0";

        private const bool IS_HIGHSECURITYLOGIN_ENABLED = true;

        private const int _supportedLiveEventsTypes = 5;

        /// <summary>
        /// Raw response bodies cached by CheckSoftwareVersion and SetCronosSearch. Each stays null
        /// until its call gets an OK status, and a later failed call keeps the previous body.
        /// </summary>
        private static string _cronosResponse = null;
        private static string _cronosSearchResponse = null;

        public const string ProductNameConversionBaseUrl = "https://productcloud.example/";

        public const string BaseUrl = "https://releases.example/v1/version/";

        public const string FirmWareQueryBaseUrl = "https://releases-api.example/v1/version/";

        public const string VersionCheckUrlSufix = "/latest";

        // Production environment
        public const string VersionCheckUrl = "https://releases.example/v1/version/SW/VALVOTEC/prod/latest";

        // Beta environment
        public const string VersionCheckBetaUrl = "https://releases.example/v1/version/SW/VALVOTEC/beta/latest";

        public const string CronosSearchUrl = "https://releases-api.example/v1/version/SW/VALVOTEC-PESQUISA/prod/latest";

        public const string CronosSearchBetaUrl = "https://releases-api.example/v1/version/SW/VALVOTEC-PESQUISA/Beta/latest";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only by a successful GetRemoteVersion; a failed or empty check returns null but
        /// keeps the last parsed value.
        /// </summary>
        private static Version _remoteSoftwareVersion = null;

        /// <summary>
        /// The warning level sits below the hard maximum; nothing in this class assigns either one,
        /// so they stay at 100 and 250 MB.
        /// </summary>
        private static double _warningDatabaseSizeMB = 100;

        private static double _maxDatabaseSizeMB = 250;

        /// <summary>
        /// Version(1, 2).ToString() yields "1.2", with only the parts that were given. XmlHelper
        /// writes it as the ExportFileVersion root attribute and reads it back into a
        /// System.Version.
        /// </summary>
        public static readonly string ExportFileVersion = new Version(1, 2).ToString();

        public static Version RemoteSoftwareVersion
        {
            get { return _remoteSoftwareVersion; }
        }

        public static int SupportedLiveEventsTypes
        {
            get { return _supportedLiveEventsTypes; }
        }

        public static double MaxDatabaseSizeMB
        {
            get { return _maxDatabaseSizeMB; }
        }

        public static double WarningDatabaseSizeMB
        {
            get { return _warningDatabaseSizeMB; }
        }

        public static string CronosResponse
        {
            get { return _cronosResponse; }
        }

        public static string CronosSearchResponse
        {
            get { return _cronosSearchResponse; }
        }

        /// <summary>
        /// Registry.GetValue returns null for a missing key, which ?. passes on and concatenation
        /// treats as empty text, and returns the "" default for a missing value. Missing parts
        /// therefore leave extra spaces between the ones found.
        /// </summary>
        public static string GetOSInformation()
        {
            string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\", "ProductName", "")?.ToString();
            string currentVersion = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\", "CurrentVersion", "")?.ToString();
            string currentBuild = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\", "CurrentBuild", "")?.ToString();

            return productName + " " + currentVersion + " " + currentBuild;
        }

        public static bool IsProdAPI
        {
            get 
            {
                return IS_PROD_API;
            }
        }

        public static bool VideoDiagnosisLoggingEnabled
        {
            get
            {
                return _videoDiagnosisLoggingEnabled;
            }
        }

        public static string Version
        {
            get { return VERSION_IMPORT; }
        }

        public static string VersionDefense
        {
            get { return VERSION_DEFENSE_IMPORT; }
        }

        public static bool IsSdkLogEnabled
        {
            get { return _enableSdkLog; }
        }

        /// <summary>
        /// These static setters replace the shared flag for every later reader in the process.
        /// </summary>
        public static void SetEnvironment(bool prod)
        {
            IS_PROD_API = prod;
        }

        public static void SetSdkLogStatus(bool status)
        {
            _enableSdkLog = status;            
        }

        public static void SetVideoDiagnosisLoggingStatus(bool isEnabled)
        {
            _videoDiagnosisLoggingEnabled = isEnabled;            
        }

        /// <summary>
        /// Returns true only when the back-end version is non-empty and not newer than the local
        /// Version. A two-part value gets a patch of 0, parts after the third are ignored, and a
        /// non-numeric part makes int.Parse throw. For example, "1.2" becomes 1.2.0, which does not
        /// exceed 1.2.1, so the result is true, while "1.3.0" gives false.
        /// </summary>
        public static bool ValidateVersion(string backEndVersion)
        {
            if (!string.IsNullOrEmpty(backEndVersion))
            {
                string[] backEndParts = backEndVersion.Split('.');
                string backEndMajor = ""; string backEndMinor = ""; string backEndPatch = ""; 
                string localMajor = ""; string localMinor = ""; string localPatch = "";

                if (backEndParts.Length > 2) { 
                    backEndMajor = backEndParts[0];
                    backEndMinor = backEndParts[1];
                    backEndPatch = backEndParts[2];
                }
                else
                {
                    backEndMajor = backEndParts[0];
                    backEndMinor = backEndParts[1];
                    backEndPatch = "0";
                }
            

                // The local version goes through the same split, so both sides compare as
                // three-part versions.
                string[] localParts = Version.Split('.');
                if (localParts.Length > 2)
                {
                    localMajor = localParts[0];
                    localMinor = localParts[1];
                    localPatch = localParts[2];
                }
                else
                {
                    localMajor = localParts[0];
                    localMinor = localParts[1];
                    localPatch = "0";
                }
      

                // Parts are parsed and compared one by one, so "1.10.0" is higher than "1.2.1".
                if (new System.Version(int.Parse(backEndMajor), int.Parse(backEndMinor), int.Parse(backEndPatch)) <= new System.Version(int.Parse(localMajor), int.Parse(localMinor), int.Parse(localPatch)))
                {
                    return true;
                }
            }            
            return false;
        }
        public static bool IsBeta
        {
            get
            {
                return IS_BETA;
            }
        }
        public static bool IsHighSecurityLoginEnabled
        {
            get
            {
                return IS_HIGHSECURITYLOGIN_ENABLED;
            }
        }
        public static bool IsCallazoAccount
        {
            get
            {
                return IS_CALLAZO_ACCOUNT;
            }
        }
        /// <summary>
        /// Runs the blocking download on the thread pool and waits at most waitTime milliseconds,
        /// 2000 by default. On timeout it throws while the download keeps running in the
        /// background; if the download itself fails, Wait throws an AggregateException that wraps
        /// that error.
        /// </summary>
        public static string DownloadString(WebClient webClient, string textLocation, int waitTime = 2000)
        {
            var task = Task.Run(() => webClient.DownloadString(textLocation));

            if (task.Wait(waitTime))
            {
                return task.Result;
            }

            throw new Exception("Error to get string resource.");
        }

        /// <summary>
        /// Fetches the application release record and caches the body in _cronosResponse for
        /// GetLastestVersionChangelog. Any status other than OK throws and leaves the cache
        /// unchanged. ReleaseServerUrl may replace the host of the chosen address.
        /// </summary>
        public static async Task<string> CheckSoftwareVersion()
        {
            RestClient client = new RestClient(BaseUrl);
            RestRequest req;
            if (IsBeta)
            {
                req = new RestRequest(ReleaseServerUrl(VersionCheckBetaUrl), Method.GET);
            }
            else
            {
                req = new RestRequest(ReleaseServerUrl(VersionCheckUrl), Method.GET);
            }

            IRestResponse response = await client.ExecuteTaskAsync(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                _cronosResponse = response.Content;
                return _cronosResponse;
            }
            throw new Exception("Error to get string resource.");
        }

        /// <summary>
        /// The environment variable VALVOTEC_CLOUD_URL, when set, sends the release queries to that
        /// server instead (a stand-in on this machine), as it does the services' cloud addresses.
        /// </summary>
        private static string ReleaseServerUrl(string url)
        {
            // A server value ending in a slash loses it and then gets the path of url appended, so
            // only the scheme, host and port change; any query string of url is dropped, because
            // AbsolutePath excludes it.
            var server = Environment.GetEnvironmentVariable("VALVOTEC_CLOUD_URL");
            return string.IsNullOrWhiteSpace(server) ? url : server.TrimEnd('/') + new Uri(url).AbsolutePath;
        }

        /// <summary>
        /// Works like CheckSoftwareVersion but for the search release record: it stores the body in
        /// _cronosSearchResponse, returns nothing, and throws when the status is not OK.
        /// </summary>
        public static async Task SetCronosSearch()
        {
            string _url = ReleaseServerUrl(IsBeta ? CronosSearchBetaUrl : CronosSearchUrl);

            RestClient client = new RestClient(_url);
            RestRequest req = new RestRequest(_url, Method.GET);            
            IRestResponse response = await client.ExecuteTaskAsync(req);
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                _cronosSearchResponse = response.Content;
            }
            else
            {
                throw new Exception("Error to get string resource.");
            }            
        }

        /// <summary>
        /// Blocks the caller until CheckSoftwareVersion finishes; wrapping it in Task.Run keeps the
        /// awaited call off the caller's synchronization context. Every failure, including the
        /// AggregateException from .Result, is logged and gives null.
        /// </summary>
        public static Version GetRemoteVersion()
        {
                try
                {
                    string json = Task.Run(() => CheckSoftwareVersion()).Result;

                    if (string.IsNullOrWhiteSpace(json))
                    {
                        return null;
                    }

                    int versionMajor = 0;
                    int versionMinor = 0;
                    int versionRevision = 0;
                    int versionBuild = 0;                  
                    
                    // The version field is split on dots and up to four parts are read, with
                    // missing parts left at 0. The third part becomes Version.Build and the fourth
                    // becomes Version.Revision, following the Version constructor order, so
                    // "2.5.3" gives 2.5.3.0.
                    string[] version = JObject.Parse(json)["version"].Value<string>().Split('.');
                    if (version.Length >= 1)
                    {
                        versionMajor = Convert.ToInt32(version[0]);
                    }
                    if (version.Length >= 2)
                    {
                        versionMinor = Convert.ToInt32(version[1]);
                    }
                    if (version.Length >= 3)
                    {
                        versionRevision = Convert.ToInt32(version[2]);
                    }
                    if (version.Length >= 4)
                    {
                        versionBuild = Convert.ToInt32(version[3]);
                    }
                    _remoteSoftwareVersion = new Version(versionMajor, versionMinor, versionRevision, versionBuild);
                    return _remoteSoftwareVersion;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error checking software version");
                    return null;
                }

        }

        /// <summary>
        /// Maps a device type to a path segment of the firmware query, with NVR using CAM. A type
        /// not listed throws KeyNotFoundException inside the task of GetLatestDeviceVersion, and
        /// that task's catch turns it into DateTime.MinValue.
        /// </summary>
        private static readonly Dictionary<DeviceType, string> _deviceTypeConverter = new Dictionary<DeviceType, string>
        {
            { DeviceType.NVD, "NVD" },
            { DeviceType.DVR, "DVR" },
            { DeviceType.NVR, "CAM" },
            { DeviceType.iMHDX, "iMHDX" },
            { DeviceType.MVD, "MVD" }
        };

        /// <summary>
        /// Returns DateTime.MinValue at once, without a request, for a blank model or for the IMDX
        /// and Channel types. Otherwise the returned task queries the firmware record for the
        /// device type and the model with spaces removed, using the query address as is without
        /// ReleaseServerUrl, and parses its version field as a yyyy.MM.dd date.
        /// </summary>
        public static Task<DateTime> GetLatestDeviceVersion(Device device)
        {
            var json = string.Empty;
            // A null device throws here, on the caller's thread, rather than inside the task.
            if (string.IsNullOrWhiteSpace(device.Model) || device.Type.Equals(DeviceType.IMDX) || device.Type.Equals(DeviceType.Channel))
            {
                return Task.FromResult(DateTime.MinValue); // Nothing to do
            }

            using (var webClient = new WebClient())
            {
                var formattedModel = ConvertDeviceProductName(device.Model);
                return Task.Run(() =>
                {
                    try
                    {
                        json = DownloadString(webClient, FirmWareQueryBaseUrl + _deviceTypeConverter[device.Type] + "/" + formattedModel + "/prod/latest");

                        // A body that lacks the word version counts as having no release, and the
                        // JSON parse is skipped.
                        if (string.IsNullOrWhiteSpace(json) || !json.Contains("version"))
                        {
                            return DateTime.MinValue;
                        }

                        var versionStr = JObject.Parse(json)["version"].Value<string>();
                        if (string.IsNullOrWhiteSpace(versionStr))
                        {
                            return DateTime.MinValue;
                        }
                        // The check date is stamped before ParseExact runs, so it is updated even
                        // when the version text fails to parse and the catch returns
                        // DateTime.MinValue.
                        device.LatestVersionCheckDate = DateTime.Now;
                        return DateTime.ParseExact(versionStr, "yyyy.MM.dd", CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error checking device version");
                        return DateTime.MinValue;
                    }
                });
            }
        }

        public static string ToHumanReadableString(this Version version, bool isBetaEnabled = false)
        {
            if (version == null)
            {
                return "Erro ao buscar versão";
            }
            return string.Format("{0}.{1:00}.{2}.{3} ({4}{5})", version.Major, version.Minor, version.Build, version.Revision, Environment.Is64BitProcess ? "x64" : "x86", (version.Revision > 0) & isBetaEnabled ? " Beta" : "");
        }

        public static string ToSimpleString(this Version version)
        {
            return string.Format("{0}.{1:00}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
        }

        public static bool IsVersionUpdated(this Version localVersion, Version remoteVersion)
        {
            if (localVersion == null || remoteVersion == null)
            {
                return true;
            }

            if (remoteVersion.Major > localVersion.Major || (remoteVersion.Major == localVersion.Major && remoteVersion.Minor > localVersion.Minor) || (remoteVersion.Major == localVersion.Major && remoteVersion.Minor == localVersion.Minor && remoteVersion.Build > localVersion.Build))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the changelog field from the body cached by CheckSoftwareVersion, so it returns
        /// null until that call has succeeded; a parse or lookup failure is logged and also gives
        /// null.
        /// </summary>
        public static string GetLastestVersionChangelog()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_cronosResponse))
                {
                    return null;
                }

                return JObject.Parse(_cronosResponse)["changelog"].Value<string>();

            }
            catch (Exception e)
            {
                Logger.Error(e, "Error on getting version change log.");
                return null;
            }
        }

        /// <summary>
        /// Removes every space from the model for the query path, so "AB 12 C" becomes "AB12C".
        /// </summary>
        public static string ConvertDeviceProductName(string model)
        {
            return model.Replace(" ", "");
        }

        /// <summary>
        /// Compares the device's current firmware date with its latest one: an earlier current date
        /// means Outdated, and an equal or later date means Updated. A null device, a missing date,
        /// or a latest date of DateTime.MinValue yields FailedToVerify; DateTime.MinValue is also
        /// what GetLatestDeviceVersion returns when it cannot get a version.
        /// </summary>
        public static FirmwareStatusCheck HasNewerFirmwareVersion(Device device)
        {
            if (device?.CurrentVersion != null && device.LatestVersion != null && device.LatestVersion != default(DateTime))
            {
                return device.CurrentVersion.Value.CompareTo(device.LatestVersion.Value) < 0 ? FirmwareStatusCheck.Outdated : FirmwareStatusCheck.Updated;
            }

            return FirmwareStatusCheck.FailedToVerify;
        }

        /// <summary>
        /// Returns only the ProductName registry value, without the version and build that
        /// GetOSInformation adds.
        /// </summary>
        public static string GetOsName()
        {
            string productName = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\", "ProductName", "").ToString();
            return productName;
        }

    }
}
