/*
 * Declares the disk settings modal. Its state covers local disks, remote storage and recording
 * schedules, with a selected tab index and flags for whether each tab is enabled. Remote storage
 * holds the address, port, credentials or an anonymous login, the path, a file size and an upload
 * interval. The schedule part holds a nested list of schedules and a channel number list. It also
 * holds two periods for one channel number and weekday, each with a start, an end and alarm,
 * motion and regular recording flags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IDiskModalViewModel : IModalViewModel
    {
        List<DiskInfo> DiskInfoList { get; set; }

        #region Remote Storage

        /// <summary>
        /// Returns active status on Remote Storage tab.
        /// </summary>
        bool RemoteStorageActive { get; set; }

        string IpAddress { get; set; }

        int Port { get; set; }

        string User { get; set; }

        string Password { get; set; }

        bool IsAnonymousLogin { get; set; }

        string RemotePath { get; set; }

        int FileSize { get; set; }

        int UploadInterval { get; set; }

        #endregion

        #region Schedule
        
        /// <summary>
        /// A list of lists; the meaning of the outer and inner indexes is left to the
        /// implementation.
        /// </summary>
        List<List<Schedule>> RecordingSchedules { get; set; }

        List<int> ChannelNumberList { get; }

        int ChannelNumber { get; set; }

        DayOfWeek PeriodDayOfWeek { get; set; }

        /// <summary>
        /// The Period start and end values are TimeSpan, so they carry no calendar date despite the
        /// Date suffix.
        /// </summary>
        TimeSpan Period1StartDate { get; set; }

        TimeSpan Period1EndDate { get; set; }

        bool Period1IsAlarmRecordingEnabled { get; set; }

        bool Period1IsMotionRecordingEnabled { get; set; }

        bool Period1IsRegularRecordingEnabled { get; set; }

        TimeSpan Period2StartDate { get; set; }

        TimeSpan Period2EndDate { get; set; }

        bool Period2IsAlarmRecordingEnabled { get; set; }

        bool Period2IsMotionRecordingEnabled { get; set; }

        bool Period2IsRegularRecordingEnabled { get; set; }
        #endregion

        Device Device { get; set; }

        int SelectedIndex { get; set; }

        bool IsLocalStorageTab { get; set; }

        bool IsRemoteStorageTabEnabled { get; set; }

        /// <summary>
        /// Get-only, so the view reads the value and the implementation computes it.
        /// </summary>
        bool IsSelectedTabEnabled { get; }

        bool IsNotLocalDiskTabSelected { get; }

        ICommand FormatDiskCommand { get; }

        ICommand SetDiskReadWriteModeCommand { get; }

        ICommand SetDiskReadOnlyModeCommand { get; }

        ICommand ApplyCommand { get; }

        ICommand SaveCommand { get; }

        ICommand OnTabChanged { get; }
    }
}
