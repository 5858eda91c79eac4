using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// One day of a schedule as a diary row shows it.
    /// </summary>
    public class DiaryControlViewModel : ViewModelBase, IDiaryControlViewModel
    {
        private List<TimePeriod> _timePeriods = new List<TimePeriod>();

        public List<TimePeriod> TimePeriods
        {
            get => _timePeriods;
            set { _timePeriods = value; OnPropertyChanged(); }
        }

        public ObservableCollection<DiaryDateTime> CustomDateTimes { get; set; } = new ObservableCollection<DiaryDateTime>();
    }
}
