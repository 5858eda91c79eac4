/*
 * Tab view model contract adding a close command and a per-tab Guid.
 */
using ValvoTec.Core.ViewModel;
using System;
using System.Windows.Input;

namespace ValvoTec.Core
{
    public interface ITabViewModel : IViewModelBase
    {
        ICommand CloseTabCommand { get; }
        Guid TabGuid { get; }
    }
}
