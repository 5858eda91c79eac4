using Autofac;
using Moq;
using NLog;
using NLog.Config;
using System;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Permissions;
using ValvoTec.Service;
using ValvoTec.View;
using ValvoTec.ViewModel;
using ValvoTec.ViewModel.Authentication;
using ValvoTec.ViewModel.Users;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The users tab, the login's "Lembrar senha", the main window's home and the news, through the view
    /// models as the client's container builds them; the view manager mocked (confirmations answer yes).
    /// </summary>
    [Collection("Database")]
    public class ShellJobsTests : IDisposable
    {
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();
        private readonly Autofac.IContainer _container;

        public ShellJobsTests()
        {
            TestDatabase.NewContext().Dispose();
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            _container = NewContainer(_viewManager.Object);
        }

        public void Dispose()
        {
            _container.Dispose();
            UserState.LoggedUser = null;
        }

        internal static Autofac.IContainer NewContainer(IViewManager viewManager)
        {
            var builder = ClientContainer.CreateBuilder();
            builder.RegisterInstance(viewManager).As<IViewManager>();
            return builder.Build();
        }

        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The user and group windows as the view manager opens them: the modal from the container, given
        /// the row's user or group, then what the user does in it, then the caller's callback.
        /// </summary>
        private void OpenModalsWith(Action<UserDetailViewModel> inUserWindow, Action<UserGroupViewModel> inGroupWindow)
        {
            _viewManager.Setup(v => v.ShowUserDetailWindow(It.IsAny<User>(), It.IsAny<Action<bool>>()))
                .Callback<User, Action<bool>>((user, done) =>
                {
                    var modal = (UserDetailViewModel)_container.Resolve<IUserDetailViewModel>();
                    modal.User = user;
                    inUserWindow(modal);
                    modal.SaveCommand.Execute(null);
                    done(true);
                });
            _viewManager.Setup(v => v.ShowUserGroupWindow(It.IsAny<UserGroup>(), It.IsAny<Action<UserGroup>>()))
                .Callback<UserGroup, Action<UserGroup>>((group, done) =>
                {
                    var modal = (UserGroupViewModel)_container.Resolve<IUserGroupViewModel>();
                    modal.UserGroup = group;
                    inGroupWindow(modal);
                    modal.SaveCommand.Execute(null);
                    done(modal.UserGroup);
                });
        }

        private static void Tick<T>(System.Collections.Generic.IEnumerable<Core.Wrappers.CheckItem<T>> items, params T[] ticked) =>
            items.ToList().ForEach(i => i.IsChecked = ticked.Contains(i.Content));

        [Fact]
        public void AUserAndAGroupAreMadeEditedWithPermissionsAndDeletedFromTheAccountTab()
        {
            UserState.LoggedUser = new User { UserName = "operator" };
            string groupName = Unique("turno"), userName = Unique("bia");
            var account = (AccountViewModel)_container.Resolve<IAccountViewModel>();
            string startGroup = null;

            OpenModalsWith(detail =>
            {
                startGroup = detail.SelectedUserGroup?.Name;
                detail.User.UserName = userName;
                detail.NewPassword = detail.NewPasswordConfirmation = "s3nha";
                detail.SelectedUserGroup = detail.UserGroups.Single(g => g.Name == groupName);
                Tick(detail.SystemPermissions, SystemPermission.Playback);
            }, group =>
            {
                group.UserGroup.Name = groupName;
                Tick(group.SystemPermissions, SystemPermission.Playback, SystemPermission.Visualization);
            });
            account.NewUserGroupCommand.Execute(null);
            account.NewUserCommand.Execute(null);

            Assert.Equal(StringResources.NoneUserGroupName, startGroup);
            var user = new UserService(TestDatabase.NewContext()).GetUserByUsername(userName);
            Assert.Equal((groupName, SystemPermission.Playback, "s3nha"), (user.UserGroup.Name, user.SystemPermissions, user.Password));
            Assert.Contains(account.UserList, u => u.Content.UserName == userName);

            OpenModalsWith(detail => Tick(detail.SystemPermissions, SystemPermission.Visualization),
                group => Tick(group.SystemPermissions, SystemPermission.Visualization, SystemPermission.Alarm));
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
            account.EditUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));

            Assert.Equal(SystemPermission.Visualization | SystemPermission.Alarm, new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(groupName).SystemPermissions);
            user = new UserService(TestDatabase.NewContext()).GetUserByUsername(userName);
            Assert.Equal((SystemPermission.Visualization, "s3nha"), (user.SystemPermissions, user.Password));

            account.DeleteSingleUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));
            account.DeleteSingleUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));

            Assert.Null(new UserService(TestDatabase.NewContext()).GetUserByUsername(userName));
            Assert.Null(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(groupName));
            Assert.DoesNotContain(account.UserGroupList, g => g.Content.Name == groupName);
            _viewManager.Verify(v => v.ShowWarningMessageModal(It.IsAny<string>(), It.IsAny<string>(), null, false, null, null, "ConfirmButton", true), Times.Never);
        }

        [Fact]
        public void AUserSignedInWithLembrarSenhaIsSignedInAgainByTheNextStart_AndUntickedTheNextStartAsks()
        {
            var name = Unique("rui");
            var groups = new UserGroupService(TestDatabase.NewContext());
            new UserService(TestDatabase.NewContext()).CreateOrUpdate(new User { UserName = name, Password = "pw", UserGroup = groups.GetUserGroupByName(StringResources.NoneUserGroupName) });
            var login = (LoginWindowViewModel)_container.Resolve<ILoginWindowViewModel>();

            login.Username = name;
            login.RememberPassword = true;
            login.LoginCommand.Execute("pw");
            UserState.LoggedUser = null;

            using (var nextStart = NewContainer(_viewManager.Object))
            {
                Assert.True(ClientStart.AutoLogin(nextStart));
                Assert.Equal(name, UserState.LoggedUser.UserName);
                var again = (LoginWindowViewModel)nextStart.Resolve<ILoginWindowViewModel>();
                Assert.True(again.RememberPassword);
                again.RememberPassword = false;
                again.LoginCommand.Execute("pw");
            }
            using (var nextStart = NewContainer(_viewManager.Object))
            {
                Assert.False(ClientStart.AutoLogin(nextStart));
            }
        }

        [Fact]
        public void TheHomeLeavesTheTabsReachable_AndAMissingManualIsSaid()
        {
            var main = _container.Resolve<IMainWindowViewModel>();
            main.IsHomeSelected = false;
            main.SelectedIndex = 0;

            main.OpenHomeWindow.Execute(null);
            Assert.True(main.IsHomeSelected);
            Assert.Equal(-1, main.SelectedIndex);
            main.SelectedIndex = 0;
            Assert.False(main.IsHomeSelected);
            main.OnClosed();

            _container.Resolve<IHomeViewModel>().OpenManualFileCommand.Execute(null);
            _viewManager.Verify(v => v.ShowWarningMessageModal("ManualTitle", "ManualNotFound", null, false, ViewModel.Main.HomeViewModel.ManualFile, null, "ConfirmButton", true));
        }

        [Fact]
        public void TheNewsOnceClosedIsNotShownAgain()
        {
            using (var context = TestDatabase.NewContext())
            {
                context.CurrentSystemSettings.IsNewsShowed = false;
                context.SaveChanges();
            }

            _container.Resolve<INewsModalViewModel>().OnClosed();

            Assert.True(new SystemSettingsService(TestDatabase.NewContext()).GetCurrentSettings().IsNewsShowed);
        }
    }

    /// <summary>
    /// The unique account at the start, over the cloud stand-in.
    /// </summary>
    public class ShellUniqueAccountTests : CloudServerTest
    {
        [Fact]
        public async Task TheStartLinksAgainTheAccountLinkedBefore_AndConta_unicaUnlinksIt()
        {
            // the run before linked the account: its tokens are in the settings
            var guardian = new GuardianService(null);
            await guardian.GetRefreshToken(await Grant(RedirectUri));
            using (var context = TestDatabase.NewContext())
            {
                var settings = context.CurrentSystemSettings;
                settings.GuardianToken = guardian.Token;
                settings.GuardianRefreshToken = guardian.RefreshToken;
                settings.ValvoTecUserName = Account;
                context.SaveChanges();
            }
            var viewManager = ViewManagerMock.New();
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();

            using (var container = ShellJobsTests.NewContainer(viewManager.Object))
            {
                ClientStart.ShowUniqueAccountFeedback(container, viewManager.Object);
                Assert.True(ClientStart.ReconnectUniqueAccount(container));
                var uniqueAccount = container.Resolve<ICallazoUniqueAccountService>();
                Assert.Equal(UniqueAccountConnectionStatus.Linked, uniqueAccount.GetUniqueAccountStatus());

                var main = container.Resolve<IMainWindowViewModel>();
                Assert.Equal(Account, main.EmailUserUniqueAccount);
                main.UniqueAccountLoginCommand.Execute(null);
                for (var i = 0; i < 100 && uniqueAccount.GetUniqueAccountStatus() == UniqueAccountConnectionStatus.Linked; i++)
                    await Task.Delay(50);
                main.OnClosed();

                Assert.Equal(UniqueAccountConnectionStatus.NotLinked, uniqueAccount.GetUniqueAccountStatus());
                viewManager.Verify(v => v.ShowMessageModal("UniqueAccountTitle", nameof(UniqueAccountFeedback.AccountLoggedOut), null, null, false, null, null));
                Assert.False(ClientStart.ReconnectUniqueAccount(container));
            }
        }
    }
}
