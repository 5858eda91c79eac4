/*
 * Pairs a global alarm-input switch with the per-input AlarmItem list, which starts null.
 */
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class AlarmSettings : BaseDeviceSettings
    {
        public bool IsAlarmInputEnabled { get; set; }
        public List<AlarmItem> AlarmItems { get; set; }
    }
}
