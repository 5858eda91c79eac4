/*
 * Modal contract for editing an LPRAccessList whose plates appear as an observable collection of
 * StringValue wrappers; ReloadObservablePlateList is its one method, beside add, delete and save
 * commands.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.LicensePlate;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces
    public interface INewAccessListViewModel : IModalViewModel
    {
        LPRAccessList AccessList { get; set; }
        ObservableCollection<StringValue> ObservablePlateList { get; set; }

        ICommand AddPlateCommand { get; }
        ICommand DeletePlateCommand { get; }
        ICommand SaveCommand { get; }

        void ReloadObservablePlateList();
    }

    #endregion
}
