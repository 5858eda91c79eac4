/*
 * Declares the client for an external access control server: connection settings, authentication,
 * image retrieval, access release, and a websocket feed of live events with status notifications.
 */
using System;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Model.Enums;
using ValvoTec.Model.LiveEvents;

namespace ValvoTec.Core.Service
{
    public interface IAccessControlService
    {
        /// <summary>
        /// The address and both ports are settable strings, so this contract does not check that
        /// the port values are numeric.
        /// </summary>
        string ServerAddress { get; set; }
        string WebPagePort { get; set; }
        string ServerPort { get; set; }
        bool IsWebsocketOpen { get; }
        WebsocketListeningStatus WebsocketStatus { get; }
        AccessControlStatus AccessControlStatus { get; }
        event EventHandler<LiveEventArgs> AccessControlLiveEvent;
        event EventHandler WebsocketListeningChanged;
        Task<AccessControlResponseStatus> AuthenticateAsync();
        Task<byte[]> HandleGetImage(string imageId);
        Task<bool> HandleReleaseAccess(AccessControlModel accessDevice);
        /// <summary>
        /// Returns a bool inside the task, so a caller learns whether the feed started without
        /// catching an exception.
        /// </summary>
        Task<bool> StartWebSocketEvents();
        void StopWebSocketEvents();
        void Logout();
        event EventHandler<AccessControlStatusChangedArgs> AccessControlStatusChanged;
        bool GetAccessControlServiceStatus();
        string GetAccessControlUser();

        bool AllFieldsFulfilled();
    }
}
