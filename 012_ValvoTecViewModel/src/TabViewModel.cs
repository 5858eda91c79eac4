/*
 * Base for main-window tabs: each instance gets its own random TabGuid at construction, and its
 * close command asks the view manager to close this very tab.
 */
using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel
{
    /// <summary>
    /// Base of the main window's tabs.
    /// </summary>
    public abstract class TabViewModel : ViewModelBase, ITabViewModel
    {
        protected IViewManager _viewManager;

        protected TabViewModel(IViewManager viewManager)
        {
            _viewManager = viewManager;
        }

        public ICommand CloseTabCommand => new DelegateCommand(o => _viewManager.CloseTab(this));

        public Guid TabGuid { get; } = Guid.NewGuid();
    }
}
