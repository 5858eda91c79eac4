/*
 * Contract for a set of device ids that reports membership changes through INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ValvoTec.Core.Service
{
    public interface IEventDevicesService : INotifyPropertyChanged
    {
        IReadOnlyCollection<long> Devices { get; }
        int Count { get; }
        bool Contains(long deviceId);
        void Add(long deviceId);
        void Remove(long deviceId);
    }
}
