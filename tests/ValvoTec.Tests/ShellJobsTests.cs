/*
 * Drives the users tab, the login's remember-password option, the main window's home and the news
 * modal through view models from the client container. The user and group windows are simulated by
 * OpenModalsWith: each open resolves the real modal view model, applies the test's edits, saves,
 * and calls the caller back. Results are read from the database with new services and contexts.
 * UserState.LoggedUser is static state that tests set before acting and Dispose clears. The second
 * class runs the unique account start and unlink against the server its base class provides, after
 * storing tokens as a previous run would have.
 */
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
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Permissions;
using ValvoTec.Model.Settings;
using ValvoTec.Service;
using ValvoTec.View;
using ValvoTec.ViewModel;
using ValvoTec.ViewModel.Authentication;
using ValvoTec.ViewModel.Settings;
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
        /// <summary>
        /// Set only by Connected. Dispose disconnects and deletes it.
        /// </summary>
        private Device _device;

        public ShellJobsTests()
        {
            TestDatabase.NewContext().Dispose();
            // Keeps any existing configuration and only sets an empty one when there is none, so
            // logging never finds it null.
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            _container = NewContainer(_viewManager.Object);
        }

        public void Dispose()
        {
            if (_device != null)
            {
                // The device is disconnected before it is deleted, so no live connection is left
                // pointing at a removed row.
                _container.Resolve<IDeviceService>().DisconnectDevice(_device);
                _container.Resolve<IDeviceService>().Delete(_device.Id);
            }
            _container.Dispose();
            // Cleared because the logged user is static and would otherwise carry over into the
            // next test.
            UserState.LoggedUser = null;
        }

        /// <summary>
        /// Shared with the auto-login test and the unique account tests, each of which needs a new
        /// container as a new start would build it.
        /// </summary>
        internal static Autofac.IContainer NewContainer(IViewManager viewManager)
        {
            var builder = ClientContainer.CreateBuilder();
            builder.RegisterInstance(viewManager).As<IViewManager>();
            return builder.Build();
        }

        /// <summary>
        /// Adds the first 8 hex digits of a new GUID, so "turno" becomes a 13-character name that
        /// is unique across runs.
        /// </summary>
        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The user and group windows as the view manager opens them: the modal from the container, given
        /// the row's user or group, then what the user does in it, then the caller's callback.
        /// </summary>
        private void OpenModalsWith(Action<UserDetailViewModel> inUserWindow, Action<UserGroupViewModel> inGroupWindow)
        {
            // A later Moq setup with the same matchers takes over from an earlier one, so calling
            // this again changes what the next window does.
            _viewManager.Setup(v => v.ShowUserDetailWindow(It.IsAny<User>(), It.IsAny<Action<bool>>()))
                .Callback<User, Action<bool>>((user, done) =>
                {
                    var modal = (UserDetailViewModel)_container.Resolve<IUserDetailViewModel>();
                    modal.User = user;
                    inUserWindow(modal);
                    // Saves after the test's edits and only then reports success, so the caller
                    // reloads after the save.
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
                    // Hands back the modal's group, which is what the account tab receives after a
                    // save.
                    done(modal.UserGroup);
                });
        }

        /// <summary>
        /// Ticks exactly the items whose content is listed and unticks all others. For example,
        /// passing only Playback leaves every other permission off.
        /// </summary>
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
                // Records the group that a new user window starts on, before the test changes it.
                startGroup = detail.SelectedUserGroup?.Name;
                detail.User.UserName = userName;
                detail.NewPassword = detail.NewPasswordConfirmation = "s3nha";
                // Works only because the group is created first (NewUserGroupCommand runs before
                // NewUserCommand), so it is already in the window's list.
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
            // Compares group name, permission set and password in one tuple. The permissions must
            // be exactly Playback, and the password must be stored as typed.
            Assert.Equal((groupName, SystemPermission.Playback, "s3nha"), (user.UserGroup.Name, user.SystemPermissions, user.Password));
            Assert.Contains(account.UserList, u => u.Content.UserName == userName);

            // signed in as that user, who renames themself: the lock still takes their password
            UserState.LoggedUser = user;
            var renamed = Unique("bea");
            OpenModalsWith(detail => { Tick(detail.SystemPermissions, SystemPermission.Visualization); detail.User.UserName = renamed; },
                group => Tick(group.SystemPermissions, SystemPermission.Visualization, SystemPermission.Alarm));
            // The group edit sets Visualization and Alarm; the user edit that follows sets
            // Visualization and renames the user.
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
            account.EditUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));
            userName = renamed;
            var lockScreen = _container.Resolve<IConfirmPasswordViewModel>();
            // The lock screen must accept the unchanged password after the rename, so it has to
            // find the renamed user.
            lockScreen.ConfirmCommand.Execute("s3nha");
            Assert.False(lockScreen.InvalidPassword);
            UserState.LoggedUser = new User { UserName = "operator" };

            Assert.Equal(SystemPermission.Visualization | SystemPermission.Alarm, new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(groupName).SystemPermissions);
            user = new UserService(TestDatabase.NewContext()).GetUserByUsername(userName);
            Assert.Equal((SystemPermission.Visualization, "s3nha"), (user.SystemPermissions, user.Password));

            // Deletes are confirmed by the mock; the user goes first, then the group.
            account.DeleteSingleUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));
            account.DeleteSingleUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));

            Assert.Null(new UserService(TestDatabase.NewContext()).GetUserByUsername(userName));
            Assert.Null(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(groupName));
            Assert.DoesNotContain(account.UserGroupList, g => g.Content.Name == groupName);
            // No warning with these arguments may have been shown anywhere in the flow.
            _viewManager.Verify(v => v.ShowWarningMessageModal(It.IsAny<string>(), It.IsAny<string>(), null, false, null, null, "ConfirmButton", true), Times.Never);
        }

        [Fact]
        public void CancelarInTheGroupWindowLeavesTheGroupAsItWasForTheNextEditar()
        {
            UserState.LoggedUser = new User { UserName = "operator" };
            string groupName = Unique("turno");
            var account = (AccountViewModel)_container.Resolve<IAccountViewModel>();
            // Makes the group that the cancelled edit will work on.
            OpenModalsWith(detail => { }, group => group.UserGroup.Name = groupName);
            account.NewUserGroupCommand.Execute(null);

            // Renamed, then Cancelar: the view manager calls back with null, as on every close that saved nothing.
            _viewManager.Setup(v => v.ShowUserGroupWindow(It.IsAny<UserGroup>(), It.IsAny<Action<UserGroup>>()))
                .Callback<UserGroup, Action<UserGroup>>((group, done) =>
                {
                    var modal = (UserGroupViewModel)_container.Resolve<IUserGroupViewModel>();
                    modal.UserGroup = group;
                    modal.UserGroup.Name = Unique("cancelado");
                    modal.CloseCommand.Execute(null);
                    done(null);
                });
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
            OpenModalsWith(detail => { }, group => { });
            // A second edit with no changes. Finding the group by its old name here shows the
            // cancelled rename did not stay in the list.
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));

            Assert.NotNull(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(groupName));
            account.DeleteSingleUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
        }

        /// <summary>
        /// A simulated device, disconnected and deleted when the test ends.
        /// </summary>
        private Device Connected() => _device = _container.Resolve<IDeviceService>().ConnectDevice(new Device { Name = Unique("dvr"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }).Result;

        /// <summary>
        /// Looks for the device across all groups of the tree; Single fails if it is missing or
        /// listed twice.
        /// </summary>
        private static DeviceWrapper Row(IDeviceTreeViewModel<Channel> tree, Device device) =>
            tree.DeviceGroupList.SelectMany(g => g.Devices).Single(d => d.Content.Id == device.Id);

        [Fact]
        public void AnExistingGroupAndUserGetADeviceRestricted_AllItsChannelsAreSaved()
        {
            var device = Connected();
            UserState.LoggedUser = new User { UserName = "operator" };
            string groupName = Unique("turno"), userName = Unique("bia");
            var groups = new UserGroupService(TestDatabase.NewContext());
            groups.CreateOrUpdate(new UserGroup { Name = groupName });
            new UserService(TestDatabase.NewContext()).CreateOrUpdate(new User { UserName = userName, Password = "1", UserGroup = groups.GetUserGroupByName(groupName) });
            var account = (AccountViewModel)_container.Resolve<IAccountViewModel>();

            // The user window restricts the whole device for Export and the group window for
            // Playback, each by unticking the device row.
            OpenModalsWith(detail => { detail.SelectedPermissionType = ChannelPermissionType.Export; Row(detail.DeviceTreeViewModel, device).IsChecked = false; },
                group => { group.SelectedPermissionType = ChannelPermissionType.Playback; Row(group.DeviceTreeViewModel, device).IsChecked = false; });
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
            account.EditUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));

            // The check below is only meaningful with several channels, since unticking the device
            // must restrict each of them.
            Assert.True(device.Channels.Count > 1);
            var channels = device.Channels.Select(c => c.Id).OrderBy(i => i);
            using (var context = TestDatabase.NewContext())
            {
                // Every channel of the device must be stored as a restriction of the chosen type,
                // once for the group and once for the user.
                Assert.Equal(channels, context.UserGroupChannelPermission.Where(p => p.UserGroup.Name == groupName && p.Type == ChannelPermissionType.Playback).Select(p => p.ChannelId).OrderBy(i => i));
                Assert.Equal(channels, context.UserChannelPermission.Where(p => p.User.UserName == userName && p.Type == ChannelPermissionType.Export).Select(p => p.ChannelId).OrderBy(i => i));
            }
            // Each window closed exactly once after its save.
            _viewManager.Verify(v => v.CloseModal(It.IsAny<IModalViewModel>(), true, false), Times.Exactly(2));
        }

        [Fact]
        public void AUserAndGroupWithRestrictions_EditedKeepThem_AndReopenedShowThem()
        {
            var device = Connected();
            UserState.LoggedUser = new User { UserName = "operator" };
            string groupName = Unique("turno"), userName = Unique("bia");
            Channel first = device.Channels[0], second = device.Channels[1];
            var groups = new UserGroupService(TestDatabase.NewContext());
            // The group is restricted on the first channel and the user on the second. The edits
            // below touch neither restriction.
            groups.CreateOrUpdate(new UserGroup { Name = groupName, ChannelRestrictions = { new UserGroupChannelPermission(null, ChannelPermissionType.Playback, first) } });
            new UserService(TestDatabase.NewContext()).CreateOrUpdate(new User { UserName = userName, Password = "1", UserGroup = groups.GetUserGroupByName(groupName),
                ChannelRestrictions = { new UserChannelPermission(null, ChannelPermissionType.Playback, second) } });
            var account = (AccountViewModel)_container.Resolve<IAccountViewModel>();

            // Only the password and the group's description change, so any change in the
            // restrictions would come from the save itself.
            OpenModalsWith(detail => { detail.OldPassword = "1"; detail.NewPassword = detail.NewPasswordConfirmation = "2"; }, group => group.UserGroup.Description = "noite");
            account.EditUserGroupCommand.Execute(account.UserGroupList.Single(g => g.Content.Name == groupName));
            account.EditUserCommand.Execute(account.UserList.Single(u => u.Content.UserName == userName));
            // A new window, as a reopen would show it, filled with the user taken from the
            // reloaded list.
            var reopened = (UserDetailViewModel)_container.Resolve<IUserDetailViewModel>();
            reopened.User = account.UserList.Single(u => u.Content.UserName == userName).Content;
            reopened.SelectedPermissionType = ChannelPermissionType.Playback;
            // A device stored meanwhile (the start's connect-all stores each) reloads the open tree.
            _container.Resolve<IDeviceService>().CreateOrUpdate(device);
            // Maps channel Id to its row in the reopened tree. The test needs a third channel on
            // the device.
            var rows = Row(reopened.DeviceTreeViewModel, device).Channels.ToDictionary(c => ((Channel)c.Content).Id);

            Assert.Equal("2", new UserService(TestDatabase.NewContext()).GetUserByUsername(userName).Password);
            using (var context = TestDatabase.NewContext())
            {
                Assert.Equal(first.Id, context.UserGroupChannelPermission.Single(p => p.UserGroup.Name == groupName).ChannelId);
                Assert.Equal(second.Id, context.UserChannelPermission.Single(p => p.User.UserName == userName).ChannelId);
            }
            // The group's restriction shows as a disabled row, the user's own restriction as
            // unticked, and a channel with neither as ticked.
            Assert.Equal((false, false, true), (rows[first.Id].IsEnabled, rows[second.Id].IsChecked, rows[device.Channels[2].Id].IsChecked));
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
            // Clears the session as an exit would, so the next start has to sign in by itself.
            UserState.LoggedUser = null;

            using (var nextStart = NewContainer(_viewManager.Object))
            {
                // A new container stands for the next start; auto-login must succeed and sign in
                // the same user.
                Assert.True(ClientStart.AutoLogin(nextStart));
                Assert.Equal(name, UserState.LoggedUser.UserName);
                var again = (LoginWindowViewModel)nextStart.Resolve<ILoginWindowViewModel>();
                Assert.True(again.RememberPassword);
                again.RememberPassword = false;
                // Logging in again with the option unticked must store that choice, so the start
                // after it asks again.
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
            // -1 means no tab is selected while the home is shown.
            Assert.Equal(-1, main.SelectedIndex);
            main.SelectedIndex = 0;
            // Choosing a tab must leave the home.
            Assert.False(main.IsHomeSelected);
            main.OnClosed();

            _container.Resolve<IHomeViewModel>().OpenManualFileCommand.Execute(null);
            // The warning must name the manual file the home tried to open.
            _viewManager.Verify(v => v.ShowWarningMessageModal("ManualTitle", "ManualNotFound", null, false, ViewModel.Main.HomeViewModel.ManualFile, null, "ConfirmButton", true));
        }

        [Fact]
        public void TheNewsOnceClosedIsNotShownAgain()
        {
            using (var context = TestDatabase.NewContext())
            {
                // The flag is reset first, so the assert below shows that closing the news modal
                // set it.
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
        /// <summary>
        /// The run before linked the account: its tokens are in the settings.
        /// </summary>
        private async Task LinkedBefore()
        {
            // Exchanges a grant from the base class's server for tokens, the way a previous run's
            // link would have.
            var guardian = new GuardianService(null);
            await guardian.GetRefreshToken(await Grant(RedirectUri));
            using (var context = TestDatabase.NewContext())
            {
                var settings = context.CurrentSystemSettings;
                settings.GuardianToken = guardian.Token;
                settings.GuardianRefreshToken = guardian.RefreshToken;
                // Stored together with the tokens, so the next start finds a linked account.
                settings.ValvoTecUserName = Account;
                context.SaveChanges();
            }
        }

        [Fact]
        public async Task TheTimedTokenCheckKeepsTheSettingsBeingEdited()
        {
            await LinkedBefore();
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            using (var container = ShellJobsTests.NewContainer(ViewManagerMock.New().Object))
            {
                var settings = container.Resolve<SettingsWindowViewModel>();
                var days = settings.SelectedStoreLogDaysOption;
                // Picks whichever of 15 or 30 days is not current, so Save writes a real change:
                // 15 becomes 30, and any other value becomes 15.
                var edited = settings.SelectedStoreLogDaysOption = days == StoreLogDaysOptions._15Days ? StoreLogDaysOptions._30Days : StoreLogDaysOptions._15Days;

                // The token check runs between the edit and Save, and must not overwrite the
                // edited value that Save then stores.
                Assert.True(await container.Resolve<ICallazoUniqueAccountService>().TokenValidate());
                Assert.True(settings.Save());

                Assert.Equal(edited, new SystemSettingsService(TestDatabase.NewContext()).GetCurrentSettings().SelectedStoreLogDaysOption);
                // Restores the earlier choice for other tests.
                settings.SelectedStoreLogDaysOption = days;
                settings.Save();
            }
        }

        [Fact]
        public async Task TheStartLinksAgainTheAccountLinkedBefore_AndConta_unicaUnlinksIt()
        {
            await LinkedBefore();
            var viewManager = ViewManagerMock.New();
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();

            using (var container = ShellJobsTests.NewContainer(viewManager.Object))
            {
                // The feedback handler is set up before the reconnect, so any message from it goes
                // to this mock.
                ClientStart.ShowUniqueAccountFeedback(container, viewManager.Object);
                Assert.True(ClientStart.ReconnectUniqueAccount(container));
                var uniqueAccount = container.Resolve<ICallazoUniqueAccountService>();
                Assert.Equal(UniqueAccountConnectionStatus.Linked, uniqueAccount.GetUniqueAccountStatus());

                var main = container.Resolve<IMainWindowViewModel>();
                Assert.Equal(Account, main.EmailUserUniqueAccount);
                main.UniqueAccountLoginCommand.Execute(null);
                // The unlink ends by disconnecting the account's devices, after its status and its message.
                for (var i = 0; i < 100 && viewManager.Invocations.All(c => c.Method.Name != nameof(IViewManager.AutoDisconnectP2p)); i++)
                    await Task.Delay(50);
                main.OnClosed();

                Assert.Equal(UniqueAccountConnectionStatus.NotLinked, uniqueAccount.GetUniqueAccountStatus());
                viewManager.Verify(v => v.ShowMessageModal("UniqueAccountTitle", nameof(UniqueAccountFeedback.AccountLoggedOut), null, null, false, null, null));
                // Once unlinked, the next start must not link the account again.
                Assert.False(ClientStart.ReconnectUniqueAccount(container));
            }
        }
    }
}
