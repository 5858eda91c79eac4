/*
 * Declares the screen that picks where devices are imported from, with validity, login and loading
 * state and two commands.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IImportDeviceSelectOriginViewModel
    {
        bool IsValid { get; }

        string LogoSrc { get; }

        bool IsLoading { get; set; }
        bool IsAuthorized { get; }
        bool IsWin7 { get; }

        ICommand Login { get; }

        ICommand IsicLiteCommand { get; }
    }
}
