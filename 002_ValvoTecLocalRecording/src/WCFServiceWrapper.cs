/*
 * Exposes the local recording Windows service over WCF: each contract operation passes its
 * arguments straight to the WindowsService given at construction and returns that service's
 * result.
 */
using ValvoTec.Core.LocalRecording;
using ValvoTec.Model;
using ValvoTec.Model.Settings;
using System.Collections.Generic;
using System.ServiceModel;

namespace ValvoTec.LocalRecording
{
    /// <summary>
    /// A single instance serves every client and calls may run in parallel, so the WindowsService
    /// methods reached through it can be entered concurrently.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WCFServiceWrapper : ILocalRecordingServiceContract
    {
        WindowsService _parentService;
        public WCFServiceWrapper(WindowsService parentService)
        {
            _parentService = parentService;
        }

        public bool TestConnection()
        {
            return _parentService.TestConnection();
        }

        public void RefreshConfiguration(long configId)
        {
            _parentService.RefreshConfiguration(configId);
        }

        public void RestartTimers()
        {
            _parentService.RestartTimers();
        }

        /// <summary>
        /// Defaults are no drive object and deletion from disk; both are forwarded unchanged.
        /// </summary>
        public void FreeDriveAllocation(long driveId, LocalRecordingDrive drive = null, bool deleteFromDisk = true)
        {
            _parentService.FreeDriveAllocation(driveId, drive, deleteFromDisk);
        }

        public bool IsServiceRunning()
        {
            return _parentService.IsServiceRunning();
        }

        public List<LocalRecordingChannelStatus> GetServiceStatus()
        {
            return _parentService.GetServiceStatus();
        }

        public ReportData GetReportDataAndReset()
        {
            return _parentService.GetReportDataAndReset();
        }

        public void SetIsWaitingToChannel(long channelId, bool isWaiting)
        {
            _parentService.SetIsWaitingToChannel(channelId, isWaiting);
        }
    }
}
