/*
 * Contract for a stream broadcast tab that adds broadcasts and drops its subscriptions.
 */
using ValvoTec.Model;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IStreamBroadcastWindowViewModel : ITabViewModel,
        IViewModelBase
    {
        #region Commands

        ICommand AddNewBroadcast { get; }

        #endregion

        void UnsubscribeAll();
    }
}
