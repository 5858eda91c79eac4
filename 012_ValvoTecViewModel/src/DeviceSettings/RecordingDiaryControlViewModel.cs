/*
 * Turns a day's recording periods into marked half-hour cells and back. Each cell holds one flag
 * per PeriodType. The getter joins runs of marked cells into periods, and the setter marks every
 * cell that some period covers. Kinds are handled separately, so one cell may belong to periods of
 * several kinds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// One row of the recording schedule: a day's half-hour cells for one kind of recording, and the
    /// periods they make.
    /// </summary>
    public class RecordingDiaryControlViewModel : ViewModelBase, IRecordingDiaryControlViewModel
    {
        private static readonly TimeSpan Cell = TimeSpan.FromMinutes(30);
        private static readonly PeriodType[] Types = (PeriodType[])Enum.GetValues(typeof(PeriodType));

        /// <summary>
        /// Cell i stands for i × 30 minutes after DateTime.MinValue; the number of cells comes from
        /// AlarmPeriodViewModel.CellsPerDay.
        /// </summary>
        public ObservableCollection<DiaryDateTime> CustomDateTimes { get; set; } = new ObservableCollection<DiaryDateTime>(
            Enumerable.Range(0, AlarmPeriodViewModel.CellsPerDay).Select(i => new DiaryDateTime { DateTime = DateTime.MinValue.Add(TimeSpan.FromTicks(Cell.Ticks * i)) }));

        /// <summary>
        /// The runs of marked cells, a period per run and kind; setting them marks the cells.
        /// </summary>
        public List<TimePeriod> TimePeriods
        {
            get
            {
                var periods = new List<TimePeriod>();
                foreach (var type in Types)
                {
                    for (int i = 0; i < CustomDateTimes.Count; i++)
                    {
                        // Only the first cell of a run starts a period: a cell is skipped when it
                        // is unmarked or when the cell before it is marked too.
                        if (!CustomDateTimes[i].GetValue(type) || (i > 0 && CustomDateTimes[i - 1].GetValue(type))) continue;
                        // end stops at the first unmarked cell or at the cell count, so it is
                        // exclusive: cells 2, 3 and 4 marked give a period from 01:00 to 02:30.
                        int end = i;
                        while (end < CustomDateTimes.Count && CustomDateTimes[end].GetValue(type)) end++;
                        periods.Add(new TimePeriod { PeriodType = type, StartTime = AlarmPeriodViewModel.TimeOfDay(TimeSpan.FromTicks(Cell.Ticks * i)), EndTime = AlarmPeriodViewModel.TimeOfDay(TimeSpan.FromTicks(Cell.Ticks * end)) });
                    }
                }
                return periods;
            }
            set
            {
                for (int i = 0; i < CustomDateTimes.Count; i++)
                {
                    var start = TimeSpan.FromTicks(Cell.Ticks * i);
                    // A cell is marked when some period of that kind starts at or before the
                    // cell's start and ends after it; a null list clears every cell.
                    foreach (var type in Types)
                        CustomDateTimes[i].SetValue(type, value?.Any(p => p.PeriodType == type && p.StartTime.TimeOfDay <= start && AlarmPeriodViewModel.End(p) > start) == true);
                }
                OnPropertyChanged();
            }
        }
    }
}
