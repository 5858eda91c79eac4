/*
 * Declares bookkeeping for live video sessions, kept apart as P2P and relay in concurrent
 * dictionaries. It has calls to start and end sessions, refresh metrics and totals, read the
 * collected report (optionally resetting it), or send it to Elasticsearch.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    public interface ISessionReportService
    {
        ConcurrentDictionary<string, byte> RelayChannels { get; set; }

        ConcurrentDictionary<string, byte> P2PChannels { get; set; }

        /// <summary>
        /// The nint keys are native-sized integers, the same type as the display handle that
        /// StartSession and EndSession take.
        /// </summary>
        ConcurrentDictionary<nint, Session> ActiveP2PSessions { get; set; }

        ConcurrentDictionary<nint, Session> ActiveRelaySessions { get; set; }

        Task StartSession(string channelId, nint displayHandle, bool isRelay, DateTime startTime);

        Task EndSession(string channelId, nint displayHandle, bool isRelay, DateTime endTime);

        void EndAllSessions(DateTime endTime);

        void InputSessionType(string type);

        Task ReportSessionVideoToElasticSearch();

        SessionReportData GetSessionReportAndReset(bool reset = true);

        bool HasActiveVideoSessions();

        ConcurrentDictionary<nint, Session> GetActiveP2PSessions();

        void SetActiveP2PSessions(ConcurrentDictionary<nint, Session> value);

        void UpdateActiveSessionsMetrics();

        void CalculateTotalCompletedSessions();
    }
}
