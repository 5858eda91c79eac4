/*
 * Declares the contract for the main window, which holds open tabs as TabContentWrapper items with
 * a selected index and an inter-tab client, plus a separate home view and selection flag. It also
 * carries user account name and email, lock state, and RAM and CPU usage as doubles. WindowGuid is
 * get-only, so callers can read but not reassign the window's identifier.
 */
using ValvoTec.Core.Enums;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface IMainWindowViewModel : IViewModelBase
	{
		ObservableCollection<TabContentWrapper> TabItems { get; set; }
		IMainWindowInterTabClient InterTabClient { get; }
		int SelectedIndex { get; set; }

		ICommand OpenHomeWindow { get; }
		ICommand ConfigureRegisterCommand { get; }
		ICommand ConfigureInControlCommand { get; }
		ICommand AccessInControlCommand { get; }
		ICommand OpenUnauthorizedRegisterModalCommand { get; }

        // Home tab properties
        object HomeView { get; set; }
        bool IsHomeSelected { get; set; }

        string EmailUserUniqueAccount { get; set; }
		string NameUserUniqueAccount { get; set; }
		bool IsLocked { get; set; }
		ICommand SwitchUserCommand { get; }
		ICommand LockCommand { get; }
		ICommand OnCloseCommand { get; }
		ICommand OpenFileCommand { get; }
		ICommand OpenFileShortcutCommand { get; }
		ICommand ChangeDraggingCommand { get; }
		ICommand UniqueAccountLoginCommand { get; }

		// Monitoring
		bool IsAlarmBlocked { get; set; }
		double RamUsage { get; set; }
		double CpuUsage { get; set; }
		UniqueAccountConnectionStatus UniqueAccountConnectionStatus { get; set; }
        Guid WindowGuid { get; }
    }
    #endregion
}
