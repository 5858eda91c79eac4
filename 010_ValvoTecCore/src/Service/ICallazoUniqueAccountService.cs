using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Model.UniqueAccount;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for the single sign-on cloud account: token exchange and validation, status events,
    /// local listener and device sync.
    /// </summary>
    public interface ICallazoUniqueAccountService
    {
        /// <summary>
        /// Event used to check if current account changed status:
        /// Connected/Reconnected/Disconnected/Failed/Idle/Validating
        /// </summary>
        event EventHandler<UniqueAccountStatusChangeEventArgs> UniqueAccountStatusChanged;

        /// <summary>
        /// Get current account status:
        /// Connected/Reconnected/Disconnected/Failed/Idle/Validating
        /// </summary>
        UniqueAccountConnectionStatus GetUniqueAccountStatus();


        /// <summary>
        /// Check the status of the account service
        /// using the unique account status and the last checked time
        /// it must be called before any token validation
        /// </summary>
        /// <returns></returns>
        DateTime GetLastCheckedTime();

        /// <summary>
        ///  Check the status of the account service
        /// using the unique account status and the last failed authentication attempt
        /// it must be called before any token validation
        /// </summary>
        /// <returns></returns>
        DateTime GetLastFailedAuthenticationAttempt();

        /// <summary>
        /// get the current devices from the account
        /// </summary>
        /// <returns></returns>
        List<Model.Guardian.Response.Result> CurrentDevices();

        /// <summary>
        /// Return email associated with account
        /// </summary>
        /// <returns></returns>
        string AccountEmail();

        /// <summary>
        /// Generate generates the url to be used when the user logs in
        /// </summary>
        /// <returns></returns>
        Wso2Parameter GenerateUriRequest();

        /// <summary>
        /// Sends to Elastic the status of the Unique Account after an operation
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="browserType"></param>
        /// <returns></returns>
        Task ReportCallazoUniqueAccountElasticSearch(string operation, string browserType = null);

        /// <summary>
        /// Start the periodic validation of the token
        /// after obtaining an authorization it must be called
        /// </summary>
        void StartTimedValidation();

        /// <summary>
        /// Stops the Http Listener for Unique Account in case
        /// it is operational. It must be executed when closing
        /// the software
        /// </summary>
        void StopListener();

        /// <summary>
        /// Send request to remove all tokens from database and 
        /// account from application without disconnecting account on browser session
        /// </summary>
        /// <returns></returns>
        Task LogoutAccount();

        /// <summary>
        /// Checks if there is a valid authorization grant to be exchanged for an access token
        /// </summary>
        /// <returns></returns>
        Task<bool> ExchangeToken(bool resetPassword);

        /// <summary>
        /// Check if User is logged in and if currently valid tokens
        /// This method changes the Unique Account Status
        /// </summary>
        /// <returns></returns>
        Task<bool> TokenValidate();

        /// <summary>
        /// Update in database channels/devices information.
        /// </summary>
        /// <returns></returns>
        Task<bool> ReloadDevices(bool isIsicImport = false);

        /// <summary>
        /// Create or Update devices in Callazo Cloud
        /// Boolean Update for single Device update
        /// </summary>
        /// <param name="deviceList"></param>
        /// <param name="isDeviceUpdate"></param>
        /// <returns></returns>
        Task<bool> CreateOrUpdateDevices(List<VideoDevicesRequest> deviceList, bool isDeviceUpdate = false);

        /// <summary>
        /// Delete a List of devices from the cloud
        /// </summary>
        /// <param name="devices"></param>
        /// <returns></returns>
        Task<Tuple<bool,List<string>>> DeleteDevices(List<DeleteCallazoAccountVideoDevicesRequest> devices);

        /// <summary>
        /// Restarts repository with HttpRESTRequest and then starts timed revalidation/checking for the token
        /// </summary>
        /// <returns></returns>
        Task<bool> ReconnectAccount();

        /// <summary>
        /// Fires an event which informs that the user has a valid device
        /// </summary>
        /// <returns></returns>
        Task<bool> HasDevice();

        /// <summary>
        /// Validates/Starts HttpServer to receive tokens and codes from URL after
        /// authentication is successful; (only works if running as an administrator user)
        /// </summary>
        /// <returns></returns>
        Task<HttpListenerContext> StartListener();

        /// <summary>
        /// Update Instance with connection and check time infomation
        /// </summary>
        /// <param name="uniqueAccountStatus"></param>
        /// <param name="timeCheck"></param>
        void UpdateInstance(UniqueAccountConnectionStatus uniqueAccountStatus, DateTime timeCheck);

        /// <summary>
        /// Prints to console current instance values
        /// </summary>
        void GetInstanceInfo();

        /// <summary>
        /// event that tells the watch service that there has been a change of status / connection with the cloud
        /// </summary>
        event EventHandler<UniqueAccountFeedbackChangedArgs> UniqueAccountFeedbackChanged;
    }
}
