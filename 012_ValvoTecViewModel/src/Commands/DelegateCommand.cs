using System;
using ValvoTec.Core;

namespace ValvoTec.ViewModel.Commands
{
    /// <summary>
    /// The view models' command: runs the action it is made with.
    /// </summary>
    public class DelegateCommand : RelayCommand
    {
        public DelegateCommand(Action<object> execute) : base(execute)
        {
        }
    }
}
