using Autofac;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.View.Authentication;
using ValvoTec.ViewModel.Authentication;

namespace ValvoTec.View
{
    /// <summary>
    /// The client's start: the database's folder, the crash reports, the container with the ViewManager as
    /// the single IViewManager; then the database check, the first administrator, the login, the unique
    /// account, the main window and the work behind it.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Arguments a restarted client gets: it follows an import, and that import failed.
        /// </summary>
        public const string PostImportRebootArgument = "--post-import";
        public const string ImportErrorArgument = "--import-error";

        private IContainer _container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ClientStart.SetDataDirectory();
            AppCenter.Start("YOUR_APPCENTER_SECRET", typeof(Analytics), typeof(Crashes));

            var builder = ClientContainer.CreateBuilder();
            builder.RegisterType<ViewManager>().As<IViewManager>().AsSelf().SingleInstance();
            _container = builder.Build();
            var viewManager = _container.Resolve<ViewManager>();

            viewManager.ShowSplashScreen();
            var databaseReady = ClientStart.CheckDatabase(_container, viewManager, viewManager.SetSplashProgress);
            viewManager.CloseSplashScreen();
            // a repair restarts the client, which starts again in a new process
            if (!databaseReady || viewManager.IsRestarting || !ClientStart.CreateFirstAdministrator(_container, viewManager))
            {
                Shutdown();
                return;
            }
            var settings = _container.Resolve<ISystemSettingsService>().GetCurrentSettings();
            // The texts read the UI culture; the tutorial's pictures the default culture.
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = UniqueAccountCleanViewModel.CultureOf(settings.SelectedLanguage);
            if (!ClientStart.AutoLogin(_container) && !Login())
            {
                Shutdown();
                return;
            }
            ClientStart.ShowUniqueAccountFeedback(_container, viewManager);
            // waited for with this thread free, which shows what the account reports meanwhile (an expired token)
            var reconnect = Task.Run(() => ClientStart.ReconnectUniqueAccount(_container));
            var frame = new DispatcherFrame();
            reconnect.ContinueWith(t => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            if (!reconnect.Result && !settings.CheckDontShow)
            {
                var uniqueAccount = _container.Resolve<IUniqueAccountCleanViewModel>();
                uniqueAccount.UserName = UserState.LoggedUser.UserName;
                uniqueAccount.Password = UserState.LoggedUser.Password;
                new UniqueAccountCleanView { DataContext = uniqueAccount }.ShowDialog();
            }

            viewManager.ShowMainWindow();
            ClientStart.StartBackgroundWork(_container, viewManager);
            if (e.Args.Contains(ImportErrorArgument))
            {
                viewManager.ShowErrorModal("ImportTitle", "ImportErrorMessage");
            }
            else if (e.Args.Contains(PostImportRebootArgument))
            {
                viewManager.ShowSuccessModal("ImportTitle", "ImportSuccessMessage");
            }
        }

        /// <summary>
        /// The login window; true once a user is signed in.
        /// </summary>
        private bool Login()
        {
            var viewModel = (LoginWindowViewModel)_container.Resolve<ILoginWindowViewModel>();
            var view = new LoginWindowView { DataContext = viewModel };
            viewModel.RequestClose += signedIn => view.DialogResult = signedIn;
            return view.ShowDialog() == true;
        }
    }
}
