/*
 * Contract for an account login modal. It holds the user name, password, auto-login flag and
 * language, and offers two login entry points: one returns nothing, the other returns a Task of
 * bool.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for UniqueAccountCleanViewModel
    /// </summary>
    public interface IUniqueAccountCleanViewModel : IModalViewModel,
        IViewModelBase
    {
        Task<bool> CallazoAccountLogin();
        IdiomOptions SelectLanguage { get; set; }
        ICommand CheckDontShow { get; }
        void Login();
        string Password { get; set; }
        string UserName { get; set; }
        bool AutoLogin { get; set; }
    }
}
