/*
 * Holds the choices for filtering alarm logs by status, type, device and date range, and produces
 * the filtered list when the filter is confirmed. The constructor fills each option list, selects
 * every status and type, and sets the range to the current day. Confirm turns the selected status
 * and type names back into enum values and passes them to the alarm log service with the date
 * range. It then narrows the result to the selected devices, stores it in FilteredAlarmLogs and
 * closes the modal.
 */
namespace ValvoTec.ViewModel.Alarms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    using ValvoTec.Core;
    using ValvoTec.Core.Service;
    using ValvoTec.Core.ViewModel;
    using ValvoTec.Model.Alarms;
    using ValvoTec.ViewModel.Commands;

    public class AlarmFilterModalViewModel : ModalViewModelBase, IAlarmFilterModalViewModel
    {
        private readonly IAlarmLogService _alarmLogService;
        /// <summary>
        /// Result of the last Confirm; the constructor never sets it, so it stays null until
        /// Confirm runs.
        /// </summary>
        private List<AlarmLog> _alarmLogs;

        // status
        private Dictionary<string, object> _status;
        /// <summary>
        /// Selection dictionaries map a display key to a value; for status and type the value is
        /// the enum name that GetSelected* parses back.
        /// </summary>
        private Dictionary<string, object> _statusSelected;

        // type
        private Dictionary<string, object> _types;
        private Dictionary<string, object> _typesSelected;

        private Dictionary<string, object> _sources;
        private Dictionary<string, object> _sourcesSelected;

        // device
        private Dictionary<string, object> _devices;
        /// <summary>
        /// Values are device ids; an empty dictionary means Confirm applies no device filter.
        /// </summary>
        private Dictionary<string, object> _devicesSelected;

        // date range
        private DateTime _startDate;
        private DateTime _endDate;

        #region Public Properties
        /// <summary>
        /// Written only by Confirm, which raises the change notification before the modal closes.
        /// </summary>
        public List<AlarmLog> FilteredAlarmLogs
        {
            get
            {
                return this._alarmLogs;
            }

            set
            {
                this._alarmLogs = value;
                this.OnPropertyChanged("FilteredAlarmLogs");
            }
        }


        public Dictionary<string, object> Status
        {
            get
            {
                return this._status;
            }

            set
            {
                this._status = value;
                this.OnPropertyChanged("Status");
            }
        }

        public Dictionary<string, object> StatusSelected
        {
            get
            {
                return this._statusSelected;
            }

            set
            {
                this._statusSelected = value;
                this.OnPropertyChanged("StatusSelected");
            }
        }

        public Dictionary<string, object> Types
        {
            get
            {
                return this._types;
            }

            set
            {
                this._types = value;
                this.OnPropertyChanged("Types");
            }
        }

        public Dictionary<string, object> TypesSelected
        {
            get
            {
                return this._typesSelected;
            }

            set
            {
                this._typesSelected = value;
                this.OnPropertyChanged("TypesSelected");
            }
        }

        public Dictionary<string, object> Devices
        {
            get
            {
                return this._devices;
            }

            set
            {
                this._devices = value;
                this.OnPropertyChanged("Devices");
            }
        }

        public Dictionary<string, object> DevicesSelected
        {
            get
            {
                return this._devicesSelected;
            }

            set
            {
                this._devicesSelected = value;
                this.OnPropertyChanged("DevicesSelected");
            }
        }

        public DateTime StartDate
        {
            get
            {
                return this._startDate;
            }

            set
            {
                this._startDate = value;
                this.OnPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this._endDate;
            }

            set
            {
                this._endDate = value;
                this.OnPropertyChanged("EndDate");
            }
        }

        /// <summary>
        /// Read straight from the view manager on each get, with no change notification of its own.
        /// </summary>
        public bool IsClockType24
        {
            get { return this._viewManager.IsClockType24; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Needs the service at construction time, because the device options come from a full
        /// GetAll over the stored logs.
        /// </summary>
        public AlarmFilterModalViewModel(IViewManager viewManager, IAlarmLogService alarmLogService)
            : base(viewManager)
        {
            this._status = new Dictionary<string, object>();
            this._statusSelected = new Dictionary<string, object>();
            this._types = new Dictionary<string, object>();
            this._typesSelected = new Dictionary<string, object>();
            this._sources = new Dictionary<string, object>();
            this._sourcesSelected = new Dictionary<string, object>();
            this._devices = new Dictionary<string, object>();
            this._devicesSelected = new Dictionary<string, object>();

            this._alarmLogService = alarmLogService;

            DateTime now = DateTime.Now;

            // Start at midnight and end at 23:59:59.999 of the same local day, so the default
            // range covers all of today and nothing of tomorrow.
            this.StartDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
            this.EndDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999);

            foreach(AlarmLogStatus ns in Enum.GetValues(typeof(AlarmLogStatus)))
            {
                   // Key and value are both the enum name, so Enum.Parse in GetSelectedStatus
                   // round-trips each entry.
                   this.Status.Add(ns.ToString(), ns.ToString());
            }

            foreach (AlarmType et in Enum.GetValues(typeof(AlarmType)))
            {
                // These two types are not offered as options, though an "ALL" selection in
                // GetSelectedTypes still includes them.
                if ((et == AlarmType.InspectionLog) || (et == AlarmType.UserEventLog))
                {
                    continue;
                }
                this.Types.Add(et.ToString(), et.ToString());
            }

            // New dictionaries copied from the options, so every status and type starts selected
            // and editing a selection leaves the option lists unchanged.
            this.StatusSelected = new Dictionary<string, object>(this.Status);
            this.TypesSelected = new Dictionary<string, object>(this.Types);
            // The devices that have logs; none selected is all of them.
            foreach (var device in alarmLogService.GetAll().Where(l => l.Device != null).Select(l => l.Device).GroupBy(d => d.Id).Select(g => g.First()))
            {
                // A device with a null Name and Id 7 gets the key "7"; because the indexer
                // assigns, a later device with the same name replaces the earlier id.
                this.Devices[device.Name ?? device.Id.ToString()] = device.Id;
            }
        }
        #endregion

        #region ICommands & Actions

        /// <summary>
        /// A new DelegateCommand is built on every read of the property.
        /// </summary>
        public ICommand ConfirmCommand
        {
            get
            {
                return new DelegateCommand(this.Confirm);
            }
        }
        #endregion

        #region Private Method
        /// <summary>
        /// An "ALL" key short-circuits to every AlarmLogStatus value; otherwise only the selected
        /// values are used, in dictionary order.
        /// </summary>
        private List<AlarmLogStatus> GetSelectedStatus()
        {
            List<AlarmLogStatus> result = new List<AlarmLogStatus>();
            if (!this.StatusSelected.ContainsKey("ALL"))
            {
                foreach (var item in this.StatusSelected.Values)
                {
                    // Enum.Parse throws ArgumentException if a value is not an AlarmLogStatus
                    // name.
                    AlarmLogStatus state = (AlarmLogStatus)Enum.Parse(typeof(AlarmLogStatus), item.ToString());
                    result.Add(state);
                }
            }
            else
            {
                result = Enum.GetValues(typeof(AlarmLogStatus)).Cast<AlarmLogStatus>().ToList();
            }

            return result;

        }

        /// <summary>
        /// Works like GetSelectedStatus, but "ALL" also yields InspectionLog and UserEventLog,
        /// which the Types options leave out.
        /// </summary>
        private List<AlarmType> GetSelectedTypes()
        {
            List<AlarmType> result = new List<AlarmType>();
            if (!this.TypesSelected.ContainsKey("ALL"))
            {
                foreach (var item in this.TypesSelected.Values)
                {
                    AlarmType type = (AlarmType)Enum.Parse(typeof(AlarmType), item.ToString());
                    result.Add(type);
                }
            }
            else
            {
                result = Enum.GetValues(typeof(AlarmType)).Cast<AlarmType>().ToList();
            }

            return result;

        }

        #endregion

        #region Events

        private void Confirm(object obj)
        {
            // The service filters by status, type and dates; the Where then keeps logs whose
            // DeviceId equals, by object Equals, one of the selected device ids, or keeps every
            // log when no device is selected.
            this.FilteredAlarmLogs = this._alarmLogService.GetByFilters(GetSelectedStatus(), GetSelectedTypes(), StartDate, EndDate)
                .Where(l => this.DevicesSelected.Count == 0 || this.DevicesSelected.Values.Contains(l.DeviceId)).ToList();
            // Runs after the assignment, so FilteredAlarmLogs already holds the result when the
            // modal closes.
            this._viewManager.CloseModal(this, true, false);
        }
        #endregion
    }
}
