/*
 * Login window contract with credentials, a remember-password flag, login and exit commands, and a
 * read-only IsWin7 flag.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface ILoginWindowViewModel : IViewModelBase
	{
		string Username { get; set; }
		string Password { get; set; }
		bool RememberPassword { get; set; }
		ICommand LoginCommand { get; }
		ICommand ExitCommand { get; }
		bool IsWin7 { get; }
	}
	#endregion
}
