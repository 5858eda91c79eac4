using ValvoTec.Core.Events;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for license plate recognition: events, per-channel configuration and access lists.
    /// CreateOrUpdate is overloaded for events, channels and access lists.
    /// </summary>
    public interface ILPRService
    {
        #region Events
        /// <summary>
        /// Event triggered when an lpr event is changed.
        /// </summary>
        event EventHandler<EntityChangedEventArgs<LPREvent>> LPREventChanged;

        /// <summary>
        /// Event triggered when an lpr plate download is completed.
        /// </summary>
        event EventHandler<EntityChangedEventArgs<LPREvent>> LPRPlateDownloadCompleted;

        /// <summary>
        /// Event triggered when an lpr channel window settings are changed.
        /// </summary>
        event EventHandler<EntityChangedEventArgs<LPRChannel>> LPRChannelChanged;
        #endregion

        #region LPR
        /// <summary>
        /// Creates or updates a lpr event.
        /// </summary>
        /// <param name="alarmLog"></param>
        /// <returns></returns>
        bool CreateOrUpdate(LPREvent alarmLog);

        /// <summary>
        /// Add a collection of lpr events
        /// </summary>
        /// <param name="lprEventList"></param>
        /// <returns></returns>
        bool AddLPREventList(List<LPREvent> lprEventList);

        /// <summary>
        /// Remove a collection of lpr events
        /// </summary>
        /// <param name="lprEventList"></param>
        /// <returns></returns>
        bool DeleteLPREventList(List<LPREvent> lprEventList);

        /// <summary>
        /// Get all the filtered events from the device per channel.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="startDate"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="lprEventIgnoreList"></param>
        /// <returns></returns>

        Task<List<LPREvent>> GetLPREvents(Channel channel, DateTime startDate, CancellationToken cancellationToken, List<LPREvent> lprEventIgnoreList = null);

        /// <summary>
        /// Download the lpr events to view the photo from device 
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="startDate"></param>
        /// <param name="lprEventListToDownload"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>

        Task<List<LPREvent>> DownloadLPREvents(Channel channel, DateTime startDate, List<LPREvent> lprEventListToDownload, CancellationToken cancellationToken);

        /// <summary>
        /// Clean old event logs from local db by date.
        /// </summary>
        /// <param name="logDate"></param>
        /// <returns></returns>
        bool CleanOldEventLogsByDate(int logDate);

        /// <summary>
        /// Clean old event logs from local db by number of records.
        /// </summary>
        /// <param name="recordNumber"></param>
        /// <returns></returns>
        bool CleanOldEventLogsByRecords(int recordNumber);

        /// <summary>
        /// Gets all the events of a channel from local db.
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        List<LPREvent> GetEventsByChannel(Channel channel);


        /// <summary>
        /// Gets an event by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        LPREvent GetEventById(long id);


        /// <summary>
        /// Checks if an image for the LPR Event exists
        /// </summary>
        /// <param name="lprEvent"></param>
        /// <returns></returns>
        bool LPRImageExists(LPREvent lprEvent);

        /// <summary>
        /// Gets all the events with photo from local db.
        /// </summary>
        /// <returns></returns>
        List<LPREvent> GetLPREventsWithPhoto();
        /// <summary>
        /// Copy the photo from path  to lpr event local folder.
        /// </summary>
        /// <param name="lprEvent"></param>
        /// <param name="imageSrc"></param>
        void CopyPhoto(LPREvent lprEvent, string imageSrc);
        #endregion

        #region LPR Channel
        /// <summary>
        /// Creates or Updates a lpr channel configuration.
        /// </summary>
        /// <param name="lprChannel"></param>
        /// <returns></returns>
        bool CreateOrUpdate(LPRChannel lprChannel);

        /// <summary>
        /// Delete a lpr channel configuration.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool DeleteLPRChannel(long id);

        /// <summary>
        /// Stop the async download of lpr events of a specific channel
        /// </summary>
        /// <param name="lprChannel"></param>
        void StopLPRDownload(LPRChannel lprChannel);

        /// <summary>
        /// Returs a list of all the LPR Channels
        /// </summary>
        /// <returns></returns>
        List<LPRChannel> GetAllLPRChannels();


        /// <summary>
        /// Returns a specific LPRChannel by Channel Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        LPRChannel GetLPRChannelByChannelId(long id);


        /// <summary>
        /// Returs a list of all the enabled LPR Channels
        /// </summary>
        /// <returns></returns>
        List<LPRChannel> GetEnabledLPRChannels();
        #endregion

        #region LPR Access List
        /// <summary>
        /// Creates or Updates an LPR Access List.
        /// </summary>
        /// <param name="lprAccessList"></param>
        /// <returns></returns>
        bool CreateOrUpdate(LPRAccessList lprAccessList);

        /// <summary>
        /// Delete an LPR Access List Configuration
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool DeleteLPRAccessList(long id);

        /// <summary>
        /// Checks if there are Channels using the LPR Access List sent
        /// </summary>
        /// <param name="accessList"></param>
        /// <returns></returns>
        List<LPRChannel> GetChannelsUsingAccessList(LPRAccessList accessList);

        /// <summary>
        /// Returs a list of all the LPR Access Lists
        /// </summary>
        /// <returns></returns>
        List<LPRAccessList> GetAllLPRAccessList();

        /// <summary>
        /// Returns a list of LPRAccesList by AccessListType
        /// </summary>
        /// <param name="listType"></param>
        /// <returns></returns>
        List<LPRAccessList> GetLPRAccessListsByType(AccessListType listType);
        #endregion

        #region LPR Events
        /// <summary>
        /// Get all LPREvents.
        /// </summary>
        /// <returns></returns>
        List<LPREvent> GetAllLPREvents();

        /// <summary>
        /// Removes all Lpr Events from database that doesn't have a corresponding LPR Channel
        /// </summary>
        void Cleanup();

        /// <summary>
        /// Get Total Lpr Events from DataBase
        /// </summary>
        /// <returns></returns>
        int GetLPRTotalEvents(Channel channel, DateTime startDate);

        /// <summary>
        /// Deletes every stored LPR event; returns whether the deletion succeeded.
        /// </summary>
        bool DeleteAll();

        #endregion

    }
}
