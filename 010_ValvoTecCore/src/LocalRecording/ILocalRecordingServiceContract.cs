/*
 * WCF service contract in the "recording.example" namespace for controlling a local recording
 * service: testing the connection, reloading configuration by id, restarting timers, freeing drive
 * allocations and reading per-channel status. No operation sets IsOneWay, so each is request-reply
 * and the caller waits for the service to answer.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ValvoTec.Model;


namespace ValvoTec.Core.LocalRecording
{
    [ServiceContract(Namespace = "recording.example")]
    public interface ILocalRecordingServiceContract
    {
        #region Configuration
        [OperationContract]
        bool TestConnection();

        [OperationContract]
        void RefreshConfiguration(long configId);

        [OperationContract]
        void RestartTimers();
        #endregion

        #region Service Control
        [OperationContract]
        void FreeDriveAllocation(long driveId, LocalRecordingDrive drive = null, bool deleteFromDisk = true);

        [OperationContract]
        bool IsServiceRunning();
        #endregion

        #region
        [OperationContract]
        List<LocalRecordingChannelStatus> GetServiceStatus();
        #endregion

        [OperationContract]
        void SetIsWaitingToChannel(long channelId, bool isWaiting);
    }
}
