using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for the local recording Windows service: drives, per-channel configurations, time
    /// periods and starting and stopping recording.
    /// </summary>
    public interface ILocalRecordingService
    {
        /// <summary>
        /// Maximum number of channels that can record locally at once; RemainingRecordingLimit
        /// returns how much of it is still free.
        /// </summary>
        int RecordingLimit { get; }

        /// <summary>
        /// Starts the local recording service and tests if it is working
        /// </summary>
        bool StartAndTestWindowsServiceConnection();

        /// <summary>
        /// Creates or updates the local recording.
        /// </summary>
        /// <param name="localRecordingConfiguration"></param>
        /// <returns></returns>
        Task<bool> CreateOrUpdate(LocalRecordingConfiguration localRecordingConfiguration);

        /// <summary>
        /// Creates or updates the local recording drive.
        /// </summary>
        /// <param name="localRecordingDrive"></param>
        /// <returns></returns>
        bool CreateOrUpdate(LocalRecordingDrive localRecordingDrive);

        /// <summary>
        /// Verifies if the connection is enabled to use the service.
        /// </summary>
        /// <returns></returns>
        bool IsConnectionEnabled();

        /// <summary>
        /// Reads the local recording drive db.
        /// </summary>
        /// <param name="drive"></param>
        void ReloadDbDrive(LocalRecordingDrive drive);

        /// <summary>
        /// Restarts the service's internal timers, for example after the configuration has changed.
        /// </summary>
        void RestartTimers();

        /// <summary>
        /// Deletes the drive and all it's videos.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="deleteFromDisk"></param>
        /// <returns></returns>
        bool DeleteDrive(long id, bool deleteFromDisk);

        /// <summary>
        /// Syncs the local recording with its defined configuration.
        /// </summary>
        bool RefreshConfiguration();

        /// <summary>
        /// Deletes the configuration from database.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool DeleteConfiguration(long id);

        /// <summary>
        /// Removes the time period from database.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool DeleteTimePeriod(long id);

        /// <summary>
        /// Number of recording slots still free under RecordingLimit; with a limit of 8 and 3 in
        /// use it returns 5.
        /// </summary>
        int RemainingRecordingLimit();

        /// <summary>
        /// Removes several time periods in one call, as opposed to DeleteTimePeriod, which removes
        /// one by id.
        /// </summary>
        void DeleteTimePeriods(IEnumerable<TimePeriod> timePeriods);

        /// <summary>
        /// Looks up a configuration by its own id.
        /// </summary>
        LocalRecordingConfiguration GetById(long id);

        /// <summary>
        /// Looks up the configuration attached to a channel.
        /// </summary>
        LocalRecordingConfiguration GetByChannelId(long channelId);

        /// <summary>
        /// Gets all the recordings.
        /// </summary>
        /// <returns></returns>
        List<LocalRecordingConfiguration> GetAll();

        /// <summary>
        /// Get the channel recordings from the drive.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        List<Video> GetLocalRecordingByTime(Channel channel, System.DateTime start, System.DateTime end);

        /// <summary>
        /// Check if the local video exists on the disk.
        /// </summary>
        /// <param name="video"></param>
        /// <returns></returns>
        bool IsVideoOnDisk(Video video);

        /// <summary>
        /// Refreshes waiting for and isRecording status.
        /// </summary>
        /// <returns></returns>
        LocalRecordingConfiguration Refresh(LocalRecordingConfiguration localRecordingConfiguration);

        /// <summary>
        /// Gets the drives and stores in db.
        /// </summary>
        Task<List<LocalRecordingDrive>> UpdateLocalRecordingDrives();

        /// <summary>
        /// Gets all the drives from db.
        /// </summary>
        /// <returns></returns>
        List<LocalRecordingDrive> GetAllDbDrives();

        /// <summary>
        /// Gets all the drives from service memory.
        /// </summary>
        /// <returns></returns>
        List<LocalRecordingDrive> GetAllDrives();

        /// <summary>
        /// Starts channel recording.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="streamType"></param>
        /// <param name="alarmType"></param>
        /// <param name="isMainStream"></param>
        /// <returns>Selected drive</returns>
        Task<LocalRecordingDrive> HandleStartChannelRecording(long channelId, StreamType streamType, AlarmType? alarmType = null, bool isMainStream = true);

        /// <summary>
        /// Keeps the recording.
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="streamType"></param>
        /// <param name="alarmType"></param>
        /// <param name="isMainStream"></param>
        /// <returns></returns>
        Task<LocalRecordingDrive> KeepChannelRecording(long channelId, StreamType streamType, AlarmType? alarmType = null, bool isMainStream = true);

        /// <summary>
        /// Stops the channel recording.
        /// </summary>
        /// <param name="channelId"></param>
        Task HandleStopChannelRecording(long channelId);

        /// <summary>
        /// Remove unnecessary files from drive to free space on drives for new local recordings.
        /// </summary>
        Task FreeLocalRecordingSpace();

        /// <summary>
        /// Deletes all the videos from all the drives of the local recording, used when disabling the local recording software.
        /// </summary>
        /// <param name="deleteFromDisk"></param>
        Task DeleteDriveVideos(bool deleteFromDisk = true);

        /// <summary>
        /// Removes all the files from the drive, used when a drive is added to the service.
        /// </summary>
        /// <param name="drive"></param>
        /// <param name="deleteFromDisk"></param>
        Task RemoveAllFilesFromDrive(LocalRecordingDrive drive, bool deleteFromDisk = true);

        /// <summary>
        /// Cleanup the drives from all the unused videos.
        /// </summary>
        void CleanupDrives();

        /// <summary>
        /// Removes all the local recordings which are deleted.
        /// </summary>
        void RemoveDeletedLocalRecordings();

        /// <summary>
        /// Checks if any deletion is being performed.
        /// </summary>
        /// <returns></returns>
        bool IsDeletionInProgress();

        /// <summary>
        /// Saves a batch of configurations and returns whether the whole batch was saved.
        /// </summary>
        bool CreateOrUpdate(System.Collections.Generic.List<LocalRecordingConfiguration> listLocalRecordingConfiguration);

        /// <summary>
        /// Deletes the recorded videos.
        /// </summary>
        Task DeleteRecordingVideos();

        /// <summary>
        /// Verifies if has enabled local recording in some channel.
        /// </summary>
        /// <returns></returns>
        bool HasEnabled();

        /// <summary>
        /// Returns the recording status of each channel as reported by the service.
        /// </summary>
        System.Collections.Generic.List<LocalRecordingChannelStatus> GetServiceStatus();

        /// <summary>
        /// Starts the Windows service and returns a message type describing the outcome.
        /// </summary>
        ReturnMessageType StartLocalRecordingService();

        /// <summary>
        /// Stops the Windows service and returns a message type describing the outcome.
        /// </summary>
        ReturnMessageType StopLocalRecordingService();

        /// <summary>
        /// Verifies if local recording service is installed.
        /// </summary>
        /// <returns></returns>
        bool IsLocalRecordingInstalled();

        /// <summary>
        /// Sets whether the channel is waiting to start recording, which is the state Refresh
        /// reports back.
        /// </summary>
        void SetIsWaitingToChannel(long channelId, bool isWaiting);

        /// <summary>
        /// Returns only the configurations that are enabled.
        /// </summary>
        System.Collections.Generic.List<LocalRecordingConfiguration> GetAllEnabled();
    }
}
