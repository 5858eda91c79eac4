/*
 * Base for modal view models: IViewModelBase plus a read-only CloseCommand.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces
    public interface IModalViewModel : IViewModelBase
    {
        ICommand CloseCommand { get; }
    }
    #endregion
}
