/*
 * Builds the client's real Autofac container, with only the view manager replaced by a Moq mock.
 * It then exercises startup, creation of the first administrator, login, the home commands, the
 * lock screen and user switching against the test database. The constructor installs the
 * presentation shim and opens and disposes one context first. It also gives NLog an empty
 * configuration if none is set and makes sure an admin user exists. Tests set the static
 * UserState.LoggedUser, and the Database collection keeps them from running in parallel with other
 * tests in that collection.
 */
using Autofac;
using Moq;
using NLog;
using NLog.Config;
using System;
using System.ComponentModel;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Service;
using ValvoTec.View;
using ValvoTec.ViewModel.Authentication;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The client's start, login, home and main window through the client's own container, with the
    /// view manager (a WPF class) as a mock.
    /// </summary>
    [Collection("Database")]
    public class ClientStartTests : IDisposable
    {
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly Autofac.IContainer _container;
        private readonly string _adminPassword;

        public ClientStartTests()
        {
            PresentationFrameworkShim.Install();
            TestDatabase.NewContext().Dispose();
            // A configuration already loaded elsewhere is kept; an empty one is set only when
            // there is none.
            if (LogManager.Configuration == null)
            {
                LogManager.Configuration = new LoggingConfiguration();
            }
            var builder = ClientContainer.CreateBuilder();
            // Registered after the client's own registrations, so Autofac resolves IViewManager to
            // this mock, since the last registration wins.
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            var users = new UserService(TestDatabase.NewContext());
            if (users.GetUserByUsername("admin") == null)
            {
                users.AddUserAdmin("first");
            }
            // Later tests type this stored Password value as the admin's password, and add "x" to
            // it to make a wrong one.
            _adminPassword = users.GetUserByUsername("admin").Password;
        }

        public void Dispose()
        {
            _container.Dispose();
        }

        [Fact]
        public void TheContainerResolvesWhatTheStartUses()
        {
            // Each interface must resolve to its concrete type; TextfieldModalViewModel serves
            // both text-field interfaces.
            Assert.IsType<LoginWindowViewModel>(_container.Resolve<ILoginWindowViewModel>());
            Assert.IsType<UniqueAccountCleanViewModel>(_container.Resolve<IUniqueAccountCleanViewModel>());
            Assert.IsType<LoginWebViewModel>(_container.Resolve<ILoginWebViewModel>());
            Assert.IsType<ConfirmPasswordViewModel>(_container.Resolve<IConfirmPasswordViewModel>());
            Assert.IsType<ViewModel.Main.HomeViewModel>(_container.Resolve<IHomeViewModel>());
            Assert.IsType<ViewModel.Modals.MessageModalViewModel>(_container.Resolve<IMessageModalViewModel>());
            Assert.IsType<ViewModel.Modals.TextfieldModalViewModel>(_container.Resolve<ITextfieldModalViewModel>());
            Assert.IsType<ViewModel.Modals.TextfieldModalViewModel>(_container.Resolve<IDetailedTextfieldModalViewModel>());
            Assert.IsType<ViewModel.Modals.LoadingModalViewModel>(_container.Resolve<ILoadingModalViewModel>());
            Assert.IsType<ViewModel.Users.UserDetailViewModel>(_container.Resolve<IUserDetailViewModel>());
            // OnClosed is called on each main window model resolved in these tests before the test
            // moves on.
            var main = _container.Resolve<IMainWindowViewModel>();
            main.OnClosed();
            Assert.IsType<BackgroundEventManager>(_container.Resolve<IBackgroundEventManager>());
            Assert.IsType<DeviceService>(_container.Resolve<IDeviceService>());
            Assert.IsType<DeviceSettingsService>(_container.Resolve<IDeviceSettingsService>());
            // Two resolutions must return the same instance, so the account service is one object
            // shared by everything resolved from this container.
            Assert.Same(_container.Resolve<ICallazoUniqueAccountService>(), _container.Resolve<ICallazoUniqueAccountService>());
            Assert.True(ClientStart.CheckDatabase(_container, _viewManager.Object));
        }

        [Fact]
        public void TheFirstRunCreatesTheAdministratorOnceAndSignsItInFromThen()
        {
            var users = new UserService(TestDatabase.NewContext());
            // Removing every admin forces CreateFirstAdministrator onto its first-run path.
            foreach (var admin in users.GetAll().FindAll(u => u.UserName == "admin"))
            {
                users.Delete(admin.Id);
            }
            var confirmed = false;
            // The mocked text-field modal answers with "first" as the password and the current
            // value of confirmed, so the test decides whether the dialog is accepted.
            _viewManager.Setup(v => v.ShowTextfieldModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool, string>>(), false, true))
                .Callback<string, string, string, Action<bool, string>, bool, bool>((title, field, message, callback, canEmpty, isPassword) => callback(confirmed, "first"));
            UserState.LoggedUser = null;

            // A cancelled dialog returns false and creates no admin. Once the dialog is confirmed,
            // the first call creates the admin. The second call returns true without asking again,
            // which Times.Exactly(2) verifies: one cancelled prompt plus one confirmed prompt.
            Assert.False(ClientStart.CreateFirstAdministrator(_container, _viewManager.Object));
            Assert.Null(users.GetUserByUsername("admin"));
            confirmed = true;
            Assert.True(ClientStart.CreateFirstAdministrator(_container, _viewManager.Object));
            Assert.True(ClientStart.CreateFirstAdministrator(_container, _viewManager.Object));

            _viewManager.Verify(v => v.ShowTextfieldModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool, string>>(), false, true), Times.Exactly(2));
            Assert.Single(new UserService(TestDatabase.NewContext()).GetAll(), u => u.UserName == "admin");
            // AutoLogin then signs the new admin in without a prompt.
            Assert.True(ClientStart.AutoLogin(_container));
            Assert.Equal("admin", UserState.LoggedUser.UserName);
        }

        [Fact]
        public void TheLoginSignsTheAdministratorInAndRefusesAWrongPasswordOrAnEmptyField()
        {
            var login = (LoginWindowViewModel)_container.Resolve<ILoginWindowViewModel>();
            bool? closed = null;
            // closed stays null until RequestClose fires, then holds the value passed with it.
            login.RequestClose += signedIn => closed = signedIn;
            UserState.LoggedUser = null;

            login.Username = "admin";
            // A wrong password and a blank user name each set ErrorMessage. Neither raises
            // RequestClose or sets LoggedUser.
            login.LoginCommand.Execute(_adminPassword + "x");
            Assert.NotNull(login.ErrorMessage);
            login.Username = " ";
            login.LoginCommand.Execute(_adminPassword);
            Assert.NotNull(login.ErrorMessage);
            Assert.Null(closed);
            Assert.Null(UserState.LoggedUser);

            login.Username = "admin";
            // The right password raises RequestClose with true, clears the earlier ErrorMessage
            // and sets LoggedUser.
            login.LoginCommand.Execute(_adminPassword);
            Assert.True(closed);
            Assert.Null(login.ErrorMessage);
            Assert.Equal("admin", UserState.LoggedUser.UserName);
        }

        [Fact]
        public void EachHomeCommandReachesItsViewManagerMember()
        {
            var home = _container.Resolve<IHomeViewModel>();
            // All sixteen commands run with a null parameter before any check, so each Verify
            // below looks for its call among all recorded calls.
            foreach (var command in new[] { home.OpenVisualizationWindowCommand, home.OpenPlaybackWindowCommand, home.OpenAlarmWindowCommand, home.OpenMapWindowCommand,
                home.OpenVideosGridSequenceWindowCommand, home.OpenDeviceWindowCommand, home.OpenDeviceConfigWindowCommand, home.OpenAlarmConfigurationWindowCommand,
                home.OpenLocalRecordingWindowCommand, home.OpenLocalMediaWindowCommand, home.OpenLogWindowCommand, home.OpenAccountWindowCommand,
                home.OpenSettingsWindowCommand, home.OpenChatbotCommand, home.OpenFAQCommand, home.OpenManualFileCommand })
            {
                command.Execute(null);
            }
            _viewManager.Verify(v => v.AddVisualizationTab(home));
            _viewManager.Verify(v => v.AddPlaybackTab(home, null));
            _viewManager.Verify(v => v.AddAlarmTab(home));
            _viewManager.Verify(v => v.AddMapTab(home));
            _viewManager.Verify(v => v.AddLayoutPlaylistTab(home));
            _viewManager.Verify(v => v.AddDeviceTab(home));
            _viewManager.Verify(v => v.AddDeviceSettingsTab(home));
            _viewManager.Verify(v => v.AddAlarmConfigurationTab(home));
            _viewManager.Verify(v => v.AddLocalRecordingTab(home));
            _viewManager.Verify(v => v.AddLocalMediaTab(home));
            _viewManager.Verify(v => v.AddLogTab(home));
            _viewManager.Verify(v => v.AddUserTab(home));
            // The settings tab is expected at index 0, and the playback tab above with null as its
            // second argument.
            _viewManager.Verify(v => v.AddSettingsTab(home, 0));
            // The link and file checks use the view model's public constants, so they follow any
            // change to those values.
            _viewManager.Verify(v => v.OpenLink(ViewModel.Main.HomeViewModel.ChatbotUrl));
            _viewManager.Verify(v => v.OpenLink(ViewModel.Main.HomeViewModel.FaqUrl));
            _viewManager.Verify(v => v.ShowFile(ViewModel.Main.HomeViewModel.ManualFile));
        }

        [Fact]
        public void TheLockAsksTheSignedInUsersPasswordUntilItIsGiven()
        {
            UserState.LoggedUser = new UserService(TestDatabase.NewContext()).GetUserByUsername("admin");
            var main = _container.Resolve<IMainWindowViewModel>();
            var lockScreen = _container.Resolve<IConfirmPasswordViewModel>();
            lockScreen.HasClose = false;
            // The callback runs when LockCommand shows the lock modal, while IsLocked is true. It
            // walks the lock screen in order: an empty password and then a wrong one. Next comes a
            // close attempt, which must be cancelled because HasClose is false, and finally the
            // right password.
            _viewManager.Setup(v => v.ShowLockModalWindow()).Callback(() =>
            {
                Assert.True(main.IsLocked);
                var closing = new CancelEventArgs();
                lockScreen.ConfirmCommand.Execute("");
                Assert.True(lockScreen.EmptyPassword);
                lockScreen.ConfirmCommand.Execute(_adminPassword + "x");
                Assert.True(lockScreen.InvalidPassword);
                lockScreen.ClosingEventCommand.Execute(closing);
                Assert.True(closing.Cancel);
                lockScreen.ConfirmCommand.Execute(_adminPassword);
                Assert.False(lockScreen.InvalidPassword);
            });

            main.LockCommand.Execute(null);
            main.OnClosed();

            Assert.False(main.IsLocked);
            // Only the right password closes the lock screen, and exactly once.
            _viewManager.Verify(v => v.CloseModal(lockScreen, true, false), Times.Once);
        }

        [Fact]
        public void SwitchUserSignsInAnotherUserAndRefusesAWrongPassword()
        {
            var password = _adminPassword + "x";
            // The modal mock answers the user-name prompt with admin and the password prompt with
            // the current value of password. Changing that variable therefore changes the next
            // attempt.
            _viewManager.Setup(v => v.ShowTextfieldModal(It.IsAny<string>(), It.IsAny<string>(), null, It.IsAny<Action<bool, string>>(), false, It.IsAny<bool>()))
                .Callback<string, string, string, Action<bool, string>, bool, bool>((title, field, message, callback, canEmpty, isPassword) => callback(true, isPassword ? password : "admin"));
            // A user that is not in the database is signed in first, so a refused switch must
            // leave it in place.
            UserState.LoggedUser = new User { UserName = "operator" };
            var main = _container.Resolve<IMainWindowViewModel>();

            main.SwitchUserCommand.Execute(null);
            Assert.Equal("operator", UserState.LoggedUser.UserName);
            // The refusal must show an error modal with exactly these arguments.
            _viewManager.Verify(v => v.ShowErrorModal("ErrorTitle", "InvalidLoginError", null, true, false, "ConfirmButton", null, null));

            password = _adminPassword;
            // With the real password, the same command now signs admin in.
            main.SwitchUserCommand.Execute(null);
            main.OnClosed();
            Assert.Equal("admin", UserState.LoggedUser.UserName);
        }
    }
}
