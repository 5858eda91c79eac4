/*
 * Builds one account report record at construction, tagging it with a machine ID hashed from the
 * registry value "Serial". Each report call then overwrites the record's event, browser,
 * installation, OS and entry-assembly version fields and sends it through the report integration
 * service. Both report methods change the same shared record, so fields set by one call stay on
 * later sends.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Settings;

namespace ValvoTec.Service
{
    public class CallazoUniqueAccount: ICallazoUniqueAccount
    {
        IReportIntegrationService _installationReportIntegrationServices;
        /// <summary>
        /// Single record reused by every send; created and machine-stamped once in
        /// InitializeApplicationData.
        /// </summary>
        private ReportUniqueAccountData Acount;
        IRegistryService _registryService;

        public CallazoUniqueAccount(IReportIntegrationService _installationReportIntegrationServices, IRegistryService _registryService)
        {
            this._installationReportIntegrationServices = _installationReportIntegrationServices;
            this._registryService = _registryService;

            // Runs in the constructor so the record and its machine ID exist before any report
            // method is called.
            InitializeApplicationData();
        }
        public async Task ReportCallazoUniqueAccountElasticSearch(String operation, string login, string installationId, string browserType)
        {
            if (Acount != null)
            {
                Acount.BrowserType = browserType;
                Acount.account_login = login;
                Acount.event_type = operation;
                Acount.InstallationId = installationId;
                Acount.WinVersion = VersionUtils.GetOSInformation();
                // The null-conditional yields a null version when there is no entry assembly.
                Acount.SimVersion = VersionUtils.ToHumanReadableString(Assembly.GetEntryAssembly()?.GetName().Version, VersionUtils.IsBeta);

                await _installationReportIntegrationServices.SendElasticSearch(Acount);
            }
        }

        /// <summary>
        /// Leaves account_login untouched, so the login from the last
        /// ReportCallazoUniqueAccountElasticSearch call is sent again.
        /// </summary>
        public async Task ReportCallazoUniqueAccountBrowserElasticSearch(String operation, string browserType, string installationId)
        {
            if (Acount != null)
            {
                Acount.BrowserType = browserType;
                Acount.event_type = operation;
                Acount.InstallationId = installationId;
                Acount.WinVersion = VersionUtils.GetOSInformation();
                Acount.SimVersion = VersionUtils.ToHumanReadableString(Assembly.GetEntryAssembly()?.GetName().Version, VersionUtils.IsBeta);

                await _installationReportIntegrationServices.SendElasticSearch(Acount);
            }
        }

        private void InitializeApplicationData()
        {
            Acount = new ReportUniqueAccountData();

                Object ObjectSerial = _registryService.GetHKLMValue("Serial");
                if (ObjectSerial != null)
                {
                    // The registry value arrives as an untyped array and is copied element by
                    // element into a byte array.
                    System.Array serialArray = ObjectSerial as System.Array;
                    var input = new byte[serialArray.Length];
                    for (int i = 0; i < serialArray.Length; i ++)
                    {
                        // Unboxing cast; each element must be a boxed byte or it throws
                        // InvalidCastException.
                        input[i] = (byte) serialArray.GetValue(i);
                    }

                    // Without a "Serial" value, MachineIDbytes stays at its default.
                    Acount.MachineIDbytes = CryptoUtils.GetHashFromSerial(input);
                }
        }


    }
}
