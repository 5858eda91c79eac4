using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core
{
    public interface IBackgroundEventManager
    {
        event EventHandler<EventArgs> LPRSyncChanged;
        void StartSyncLPREvents(LPRChannel lprChannel);
        /// <summary>
        /// The overloads start synchronisation for one LPR channel, for a list of devices, or with
        /// no target given.
        /// </summary>
        void StartSyncLPREvents(List<Device> deviceList);

        void StartSyncLPREvents();
        void StopSyncLPREvents(LPRChannel lprChannel);

        /// <summary>
        /// Returns amount of synchronizing events left (without events not found yet since they are endless)
        /// </summary>
        /// <param name="lprChannel">Null for total value, specific channel otherwise.</param>
        int SynchronizingEventsLeft(LPRChannel lprChannel = null);

        bool CanStartLPRSync { get; }
        /// <summary>
        /// Unlike CanStartLPRSync and HasLPRDevice, this flag can be set by callers.
        /// </summary>
        bool IsStartingLPRSync { get; set; }

        bool HasLPRDevice { get; }
    }
}
