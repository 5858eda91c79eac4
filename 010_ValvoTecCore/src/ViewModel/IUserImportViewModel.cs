/*
 * Contract for a modal that shows imported users, tracks one selection, copies that user's
 * password and confirms the import.
 */
using System.Collections.Generic;
using System.Windows.Input;
using ValvoTec.Model;
using ValvoTec.Core.Wrappers;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for UserImportViewModel
    /// </summary>
    public interface IUserImportViewModel : IModalViewModel,
        IViewModelBase
    {
        //Properties
        List<User> ImportedUsers { get; set; }
        /// <summary>
        /// The user the copy-password command works on.
        /// </summary>
        User SelectedUser { get; set; }

        //Commands
        ICommand CopySelectedPasswordCommand { get; }
        ICommand ConfirmUserImportCommand { get; }
    }
}
