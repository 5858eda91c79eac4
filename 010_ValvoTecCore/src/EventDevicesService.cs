/*
 * Keeps a set of device ids and raises change notifications for Devices and Count only when Add or
 * Remove actually alters the set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ValvoTec.Core
{
    public class EventDevicesService : Service.IEventDevicesService, INotifyPropertyChanged
    {
        private readonly HashSet<long> _devices = new HashSet<long>();
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        public IReadOnlyCollection<long> Devices => _devices;
        public int Count => _devices.Count;

        public bool Contains(long deviceId) => _devices.Contains(deviceId);

        public void Add(long deviceId)
        {
            // HashSet.Add returns false for an id already present, so a duplicate add raises no
            // notification.
            if (_devices.Add(deviceId))
            {
                OnChanged();
            }
        }

        public void Remove(long deviceId)
        {
            if (_devices.Remove(deviceId))
            {
                OnChanged();
            }
        }

        private void OnChanged()
        {
            // Both names are raised because every membership change alters both the collection and
            // its size.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Devices)));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
        }
    }
}
