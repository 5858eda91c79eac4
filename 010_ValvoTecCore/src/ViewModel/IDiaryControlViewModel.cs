/*
 * Declares a schedule control's data: a list of time periods and an observable collection of
 * custom date-times for binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ValvoTec.Core.Utils;
using ValvoTec.Model;

namespace ValvoTec.Core.ViewModel
{
    public interface IDiaryControlViewModel : IViewModelBase
    {
        List<TimePeriod> TimePeriods { get; set; }

        ObservableCollection<DiaryDateTime> CustomDateTimes { get; set; }
    }
}
