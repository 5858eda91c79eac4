/*
 * Holds playback search filters: a date range, where to search, which recording kinds to include
 * with matching enable flags, and the stream type. IncludeAll is tied to the five per-kind include
 * flags in both directions. The enable flags and EnableAll are independent values with no such
 * link. Three constructors set today's defaults, copy another instance, or take every value
 * explicitly. In the last two, the individual include flags are assigned after IncludeAll and so
 * decide the result.
 */
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;

namespace ValvoTec.Core.Wrappers.Playback
{
    public class PlaybackSearchParameters : NotifyPropertyChanged
    {
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _includeThisPC;
        private bool _includeDevice;
        private bool _includeAll;
        private bool _includeRegular;
        private bool _includeAlarm;
        private bool _includeMotionDetection;
        private bool _includeIVS;
        private bool _includePOS;
        private bool _enableAll;
        private bool _enableRegular;
        private bool _enableAlarm;
        private bool _enableMotionDetection;
        private bool _enableIVS;
        private bool _enablePOS;
        private StreamType _streamType;

        public DateTime StartDate { get { return _startDate; } set { _startDate = value; OnPropertyChanged(); } }

        public DateTime EndDate { get { return _endDate; } set { _endDate = value; OnPropertyChanged(); } }

        public bool IncludeThisPC { get { return _includeThisPC; } set { _includeThisPC = value; OnPropertyChanged(); } }

        public bool IncludeDevice { get { return _includeDevice; } set { _includeDevice = value; OnPropertyChanged(); } }

        /// <summary>
        /// The getter ignores the field's previous value and recomputes it: true only when all five
        /// kind flags are true. Setting it writes the same value to all five, each of which raises
        /// its own change and one for IncludeAll.
        /// </summary>
        public bool IncludeAll
        {
            get
            {
                if (IncludeRegular && IncludeAlarm && IncludeMotionDetection && IncludeIVS && IncludePOS)
                    _includeAll = true;
                else
                    _includeAll = false;

                return _includeAll;
            }

            set
            {
                _includeAll = value;

                IncludeRegular = IncludeAlarm = IncludeMotionDetection = IncludeIVS = IncludePOS = value;

                OnPropertyChanged();
            }
        }
        public bool EnableAll { get { return _enableAll; } set { _enableAll = value; OnPropertyChanged(); } }

        /// <summary>
        /// Each kind flag re-raises IncludeAll because that property is derived from them.
        /// </summary>
        public bool IncludeRegular { get { return _includeRegular; } set { _includeRegular = value; OnPropertyChanged(); OnPropertyChanged("IncludeAll"); } }

        public bool EnableRegular { get { return _enableRegular; } set { _enableRegular = value; OnPropertyChanged(); } }

        public bool IncludeAlarm { get { return _includeAlarm; } set { _includeAlarm = value; OnPropertyChanged(); OnPropertyChanged("IncludeAll"); } }

        public bool EnableAlarm { get { return _enableAlarm; } set { _enableAlarm = value; OnPropertyChanged(); } }

        public bool IncludeMotionDetection { get { return _includeMotionDetection; } set { _includeMotionDetection = value; OnPropertyChanged(); OnPropertyChanged("IncludeAll"); } }

        public bool EnableMotionDetection { get { return _enableMotionDetection; } set { _enableMotionDetection = value; OnPropertyChanged(); } }

        public bool IncludeIVS { get { return _includeIVS; } set { _includeIVS = value; OnPropertyChanged(); OnPropertyChanged("IncludeAll"); } }

        public bool EnableIVS { get { return _enableIVS; } set { _enableIVS = value; OnPropertyChanged(); } }

        public bool IncludePOS { get { return _includePOS; } set { _includePOS = value; OnPropertyChanged(); OnPropertyChanged("IncludeAll"); } }

        public bool EnablePOS { get { return _enablePOS; } set { _enablePOS = value; OnPropertyChanged(); } }

        public StreamType StreamType { get { return _streamType; } set { _streamType = value; OnPropertyChanged(); } }

        /// <summary>
        /// Default range is the whole current local day, from 00:00:00.000 to 23:59:59.999. The
        /// defaults search devices but not this PC, include and enable every kind, and request both
        /// streams.
        /// </summary>
        public PlaybackSearchParameters()
        {
            var now = DateTime.Now;

            this.StartDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);

            this.EndDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, 999);

            this.IncludeThisPC = false;
            this.IncludeDevice = true;
            // Setting IncludeAll already turns on the five kind flags, so the following
            // assignments repeat the same values.
            this.IncludeAll = true;
            this.IncludeRegular = true;
            this.IncludeAlarm = true;
            this.IncludeMotionDetection = true;
            this.IncludeIVS = true;
            this.IncludePOS = true;
            this.EnableAll = true;
            this.EnableRegular = true;
            this.EnableAlarm = true;
            this.EnableMotionDetection = true;
            this.EnableIVS = true;
            this.EnablePOS = true;
            this.StreamType = StreamType.Both;
        }

        /// <summary>
        /// Assigning IncludeAll first sets all five kind flags to the copied combined value, and
        /// the following lines then overwrite each one. Example: a source with only IncludeAlarm
        /// false gives IncludeAll false, which clears all five. Regular, MotionDetection, IVS and
        /// POS are then set back to true, matching the source.
        /// </summary>
        public PlaybackSearchParameters(PlaybackSearchParameters playbackSearchParameters)
        {
            StartDate = playbackSearchParameters.StartDate;
            EndDate = playbackSearchParameters.EndDate;
            IncludeThisPC = playbackSearchParameters.IncludeThisPC;
            IncludeDevice = playbackSearchParameters.IncludeDevice;
            IncludeAll = playbackSearchParameters.IncludeAll;
            IncludeRegular = playbackSearchParameters.IncludeRegular;
            IncludeAlarm = playbackSearchParameters.IncludeAlarm;
            IncludeMotionDetection = playbackSearchParameters.IncludeMotionDetection;
            IncludeIVS = playbackSearchParameters.IncludeIVS;
            IncludePOS = playbackSearchParameters.IncludePOS;
            EnableAll = playbackSearchParameters.EnableAll;
            EnableRegular = playbackSearchParameters.EnableRegular;
            EnableAlarm = playbackSearchParameters.EnableAlarm;
            EnableMotionDetection = playbackSearchParameters.EnableMotionDetection;
            EnableIVS = playbackSearchParameters.EnableIVS;
            EnablePOS = playbackSearchParameters.EnablePOS;
            StreamType = playbackSearchParameters.StreamType;
        }

        public PlaybackSearchParameters(DateTime startDate, DateTime endDate, bool includeThisPC, bool includeDevice, bool includeAll, bool includeRegular, bool includeAlarm, bool includeMotionDetection, bool includeIVS, bool includePOS, bool enableAll, bool enableRegular, bool enableAlarm, bool enableMotionDetection, bool enableIVS, bool enablePOS, StreamType streamType)
        {
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.IncludeThisPC = includeThisPC;
            this.IncludeDevice = includeDevice;
            // includeAll only matters briefly: the five kind flags assigned next overwrite
            // whatever it set, and IncludeAll then reports true only if all five arguments were
            // true. Passing includeAll true with includePOS false ends with IncludeAll false.
            this.IncludeAll = includeAll;
            this.IncludeRegular = includeRegular;
            this.IncludeAlarm = includeAlarm;
            this.IncludeMotionDetection = includeMotionDetection;
            this.IncludeIVS = includeIVS;
            this.IncludePOS = includePOS;
            this.EnableAll = enableAll;
            this.EnableRegular = enableRegular;
            this.EnableAlarm = enableAlarm;
            this.EnableMotionDetection = enableMotionDetection;
            this.EnableIVS = enableIVS;
            this.EnablePOS = enablePOS;
            this.StreamType = streamType;
        }
    }
}
