/*
 * Declares starting and stopping a stream broadcast, each returning a ProcessFiringResult, with
 * KillProcessEvent raised when a process is killed.
 */
#region

using System;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;

#endregion

namespace ValvoTec.Core.Service
{
    public interface IBroadcastService
    {
        ProcessFiringResult StartBroadcast(StreamBroadcast streamBroadcast);
        ProcessFiringResult StopBroadcast(StreamBroadcast streamBroadcast);
        /// <summary>
        /// The event arguments carry KillProcessEventArgs.
        /// </summary>
        event EventHandler<KillProcessEventArgs> KillProcessEvent;
    }
}
