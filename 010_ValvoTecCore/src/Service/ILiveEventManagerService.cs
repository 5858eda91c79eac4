using System.Collections.Generic;
using System.Threading.Tasks;

using ValvoTec.Core.Events;
using ValvoTec.Model.LiveEvents.Enums;



namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for subscribing to live device events, currently access control events.
    /// </summary>
    public interface ILiveEventManagerService
    {

        /// <summary>
        /// Raised for each live event of a type that was selected for reception.
        /// </summary>
        event System.EventHandler<LiveEventArgs> LiveEventActivated;

        /// <summary>
        /// Select the type of events that live event can receive
        /// Before this initial settings live events returns false
        /// </summary>
        /// <param name="liveEventsList"></param>
        void SelectLiveEventsReception(List<LiveEventsType> liveEventsList);

        /// <summary>
        /// Turns on listening for live events for access control.
        /// </summary>
        Task<bool> StartListenAccessControlEvents();

        /// <summary>
        /// Turns off listening for live events for access control.
        /// </summary>
        void StopListenAccessControlEvents();

    }
}
