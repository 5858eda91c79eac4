using ValvoTec.Core.Events;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for stored face detection events and the notifications raised when they change or
    /// finish downloading.
    /// </summary>
    public interface IFaceDetectionService
    {
        /// <summary>
        /// Event triggered when a face detection event is changed.
        /// </summary>
        event EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> FaceDetectionEventChanged;

        /// <summary>
        /// Event triggered when a face detection event download is completed.
        /// </summary>
        event EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> FaceDetectionDownloadCompleted;

        /// <summary>
        /// Creates or updates a face detection event.
        /// </summary>
        /// <param name="faceEvent"></param>
        /// <returns></returns>
        bool CreateOrUpdate(FaceDetectionEvent faceEvent);

        /// <summary>
        /// Gets an event by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        FaceDetectionEvent GetEventById(long id);

        /// <summary>
        /// Gets all the events of a channel
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        List<FaceDetectionEvent> GetEventsByChannel(Channel channel);
    }
}
