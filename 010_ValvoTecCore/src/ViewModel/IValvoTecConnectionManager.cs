/*
 * Contract for starting and closing hosts and managing instance state; StartHost takes a context
 * of any type.
 */
using System;
using ValvoTec.Core.Enums;

namespace ValvoTec.Core.ViewModel
{
    public interface IValvoTecConnectionManager
    {
        void StartHost<T>(T contextInstance);

        /// <summary>
        /// Stores the status together with the time it was checked.
        /// </summary>
        void UpdateUniqueAccountStatus(UniqueAccountConnectionStatus status, DateTime lastCheckedTime);

        void UpdateInstanceInfo();

        void RestoreInstance();

        void CloseHosts();
    }
}
