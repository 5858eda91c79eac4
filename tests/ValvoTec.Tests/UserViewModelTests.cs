/*
 * Drives the account tab, the user and user group modals and the alarm filter against the shared
 * database through a mocked view manager. Names get a random suffix so that rows shared with other
 * tests in the Database collection never clash. Each test that opens the account tab first creates
 * and signs in a fresh user, and Dispose clears that static signed-in user afterwards. Results are
 * read back through new service contexts, and the warnings and modal closes are checked with
 * Verify on the mock.
 */
using System;
using System.Linq;
using Moq;
using NLog;
using NLog.Config;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Permissions;
using ValvoTec.Service;
using ValvoTec.ViewModel;
using ValvoTec.ViewModel.Alarms;
using ValvoTec.ViewModel.Users;
using Xunit;
using static ValvoTec.ViewModel.Properties.Resources;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The account tab, the user and user group modals and the alarm filter over the test database,
    /// the view manager mocked: confirmations answer yes, Invoke runs at once.
    /// </summary>
    [Collection("Database")]
    public class UserViewModelTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own mock and Verify
        /// only sees that test's calls.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();

        /// <summary>
        /// The signed-in user is static state, so it is cleared after each test to stop a later
        /// test from acting as this one's user.
        /// </summary>
        public void Dispose() => UserState.LoggedUser = null;

        /// <summary>
        /// Appends the first eight hex characters of a new GUID, so repeated runs and neighbouring
        /// tests never ask for the same name twice.
        /// </summary>
        private static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Saves through one context and reads back through another so the returned group carries
        /// its database id; passing administrator 1 gives the admin group used by the refusal test.
        /// </summary>
        private static UserGroup NewGroup(string name, int administrator = 0)
        {
            new UserGroupService(TestDatabase.NewContext()).CreateOrUpdate(new UserGroup { Name = name, Administrator = administrator });
            return new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(name);
        }

        /// <summary>
        /// Every helper user gets password 1, which the taken-name test later checks is unchanged.
        /// </summary>
        private static void NewUser(string name, UserGroup group) =>
            new UserService(TestDatabase.NewContext()).CreateOrUpdate(new User { UserName = name, Password = "1", UserGroup = group });

        /// <summary>
        /// The signed-in user is created before the tab is built, so the tab finds a logged user
        /// when it is made; the logging configuration is only replaced when none is set.
        /// </summary>
        private AccountViewModel Account()
        {
            LogManager.Configuration = LogManager.Configuration ?? new LoggingConfiguration();
            // every permission, so tests running beside these that read the signed-in user see no restriction
            var signedIn = new User { UserName = Unique("signed"), Password = "1", UserGroup = NewGroup(Unique("staff")), SystemPermissions = SystemPermission.All };
            new UserService(TestDatabase.NewContext()).CreateOrUpdate(signedIn);
            UserState.LoggedUser = signedIn;
            return new AccountViewModel(_viewManager.Object, new UserService(TestDatabase.NewContext()), new UserGroupService(TestDatabase.NewContext()));
        }

        /// <summary>
        /// The channel tree is a bare mock with no setup, so any call the modal makes on it returns
        /// default values.
        /// </summary>
        private UserDetailViewModel UserDetail(User user) =>
            new UserDetailViewModel(_viewManager.Object, new UserService(TestDatabase.NewContext()), new UserGroupService(TestDatabase.NewContext()), new Mock<IDeviceTreeViewModel<Channel>>().Object) { User = user };

        private UserGroupViewModel UserGroup(UserGroup group) =>
            new UserGroupViewModel(_viewManager.Object, new UserGroupService(TestDatabase.NewContext()), new Mock<IDeviceTreeViewModel<Channel>>().Object) { UserGroup = group };

        [Fact]
        public void Account_DeletesTheTickedUsersAndGroups()
        {
            var group = NewGroup(Unique("team"));
            var empty = NewGroup(Unique("empty"));
            string first = Unique("ana"), second = Unique("rui");
            NewUser(first, group);
            NewUser(second, group);
            var account = Account();

            // Only this test's two users are ticked; rows left by other tests stay unticked and
            // are not deleted.
            account.UserList.Where(u => u.Content.UserName == first || u.Content.UserName == second).ToList().ForEach(u => u.IsChecked = true);
            account.DeleteUserCommand.Execute(null);
            // Only the group without users is ticked, and the team group that held the deleted
            // users is still listed afterwards.
            account.UserGroupList.Where(g => g.Content.Name == empty.Name).ToList().ForEach(g => g.IsChecked = true);
            account.DeleteUserGroupCommand.Execute(null);

            var users = new UserService(TestDatabase.NewContext());
            Assert.Null(users.GetUserByUsername(first));
            Assert.Null(users.GetUserByUsername(second));
            Assert.Null(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(empty.Name));
            Assert.DoesNotContain(account.UserList, u => u.Content.UserName == first);
            Assert.Contains(account.UserGroupList, g => g.Content.Name == group.Name);
        }

        [Fact]
        public void Account_RefusesTheAdministratorAndItsGroup_AndKeepsAGroupWithUsers()
        {
            var group = NewGroup(Unique("busy"));
            NewUser(Unique("eva"), group);
            var admins = NewGroup(Unique("admins"), 1);
            var admin = Unique("chefe");
            NewUser(admin, admins);
            var account = Account();

            // Each single delete is refused with its own warning: for the admin user, for the
            // admin group and for a group that still holds a user. The Verify calls below match
            // their exact titles, messages and button arguments.
            account.DeleteSingleUserCommand.Execute(account.UserList.First(u => u.Content.UserName == admin));
            account.DeleteSingleUserGroupCommand.Execute(account.UserGroupList.First(g => g.Content.Name == admins.Name));
            account.DeleteSingleUserGroupCommand.Execute(account.UserGroupList.First(g => g.Content.Name == group.Name));

            _viewManager.Verify(v => v.ShowWarningMessageModal(Resource.ErrorDeletedUsersTitle, Resource.AdminUsersCannotBeDeleted, null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal(Resource.DeleteUserGroupsItem, Resource.AdminUserGroupsCannotBeDeleted, null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal(Resource.DeleteUserGroupsItem, Resource.UnDeletedUsersWarning, null, false, null, null, "ConfirmButton", true));
            Assert.NotNull(new UserService(TestDatabase.NewContext()).GetUserByUsername(admin));
            Assert.NotNull(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(admins.Name));
            Assert.NotNull(new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(group.Name));
        }

        [Fact]
        public void UserDetail_SavesANewUserInTheChosenGroup()
        {
            var group = NewGroup(Unique("night"));
            var name = Unique("bia");
            // The group is set before the modal gets the user, and the name and both password
            // fields are then filled in as a person would type them.
            var detail = UserDetail(new User { UserGroup = group });
            detail.User.UserName = name;
            detail.NewPassword = detail.NewPasswordConfirmation = "s3nha";

            detail.SaveCommand.Execute(null);

            var saved = new UserService(TestDatabase.NewContext()).GetUserByUsername(name);
            Assert.Equal(("s3nha", group.Name), (saved.Password, saved.UserGroup.Name));
            // After a save the title switches to the edit wording and the modal asks the view
            // manager to close it with true and false.
            Assert.Equal(StringResources.Edit_User, detail.TitleKey);
            _viewManager.Verify(v => v.CloseModal(detail, true, false));
        }

        [Fact]
        public void UserDetail_SavesTheFirstAdministratorsPassword()
        {
            var detail = UserDetail(new User { UserGroup = NewGroup(Unique("any")) });
            // Records whether an admin already existed, so the cleanup at the end can put the
            // database back the way the other tests expect it.
            var first = detail.IsFirstUser();
            // The null-conditional gives null when no admin exists yet, instead of throwing.
            var before = new UserService(TestDatabase.NewContext()).GetUserByUsername("admin")?.Password;

            // After this call IsFirstUser is false and the stored admin counts as an
            // administrator, whichever state the database started in.
            detail.SavedUserPassword("pr1meira");

            var users = new UserService(TestDatabase.NewContext());
            var admin = users.GetUserByUsername("admin");
            Assert.False(detail.IsFirstUser());
            Assert.Equal(("pr1meira", false), (admin.Password, admin.IsNotAdmin));
            // the other tests of the database find the administrator as they left it
            if (first)
                users.Delete(admin.Id);
            else
                detail.SavedUserPassword(before);

        }

        [Fact]
        public void UserDetail_RefusesATakenNameAndUnequalPasswords()
        {
            var group = NewGroup(Unique("day"));
            var taken = Unique("caio");
            NewUser(taken, group);

            // One save with unequal passwords and one with a taken name: each shows its own
            // warning, the first writes no user, the taken user keeps password 1, and no modal is
            // closed at all.
            var unequal = UserDetail(new User { UserName = Unique("duda"), UserGroup = group });
            unequal.NewPassword = "a";
            unequal.NewPasswordConfirmation = "b";
            unequal.SaveCommand.Execute(null);
            var duplicate = UserDetail(new User { UserName = taken, UserGroup = group });
            duplicate.NewPassword = duplicate.NewPasswordConfirmation = "c";
            duplicate.SaveCommand.Execute(null);

            _viewManager.Verify(v => v.ShowWarningMessageModal(StringResources.Password_Does_Not_Match, StringResources.Password_Does_Not_Match_Details, null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal(StringResources.Duplicate_Username, StringResources.Has_To_Choose_Other_Username, null, false, null, null, "ConfirmButton", true));
            Assert.Null(new UserService(TestDatabase.NewContext()).GetUserByUsername(unequal.User.UserName));
            Assert.Equal("1", new UserService(TestDatabase.NewContext()).GetUserByUsername(taken).Password);
            _viewManager.Verify(v => v.CloseModal(It.IsAny<IModalViewModel>(), It.IsAny<bool>(), It.IsAny<bool>()), Times.Never);
        }

        [Fact]
        public void UserGroup_SavesANewGroupWithItsPermissions_AndRefusesATakenName()
        {
            var name = Unique("guards");
            // A group that is not yet saved gets the new-group title.
            var modal = UserGroup(new UserGroup { Name = name });
            Assert.Equal(UserGroup_Title_New, modal.TitleKey);
            // Leaves only Playback ticked, so the saved flags must equal exactly Playback and
            // nothing more.
            modal.SystemPermissions.ToList().ForEach(p => p.IsChecked = p.Content == SystemPermission.Playback);

            modal.SaveCommand.Execute(null);
            // A second modal with the same name is refused with the GroupExists warning, and the
            // Single and Times.Once checks show that only the first modal saved and closed.
            UserGroup(new UserGroup { Name = name }).SaveCommand.Execute(null);

            var saved = new UserGroupService(TestDatabase.NewContext()).GetUserGroupByName(name);
            Assert.Equal(SystemPermission.Playback, saved.SystemPermissions);
            Assert.Single(new UserGroupService(TestDatabase.NewContext()).GetAll(), g => g.Name == name);
            _viewManager.Verify(v => v.CloseModal(modal, true, false), Times.Once);
            _viewManager.Verify(v => v.ShowWarningMessageModal(UserGroup_Validation_GroupExists, Validation_Validation, null, false, null, null, "ConfirmButton", true));
        }

        [Fact]
        public void AlarmFilter_KeepsTheLogsOfTheChosenTypesInTheDateRange()
        {
            // The device and its new group are added in one context, so the alarm logs below can
            // point at a stored device.
            var device = new Device { Name = Unique("dvr"), DeviceGroup = new DeviceGroup { Name = Unique("group") } };
            using (var context = TestDatabase.NewContext())
            {
                // Every alarm log is removed first, so the Single assertion cannot be thrown off
                // by logs left by other tests.
                context.AlarmLog.RemoveRange(context.AlarmLog.ToList());
                context.Device.Add(device);
                context.SaveChanges();
            }
            var service = new AlarmLogService(TestDatabase.NewContext());
            // Three logs are made: a local alarm today, a motion alarm today and a local alarm
            // three days ago. With motion untyped and the filter's starting date range kept, only
            // today's local alarm must remain.
            foreach (var (type, daysAgo) in new[] { (AlarmType.AlarmLocal, 0), (AlarmType.VideoMotion, 0), (AlarmType.AlarmLocal, 3) })
                service.CreateOrUpdate(new AlarmLog { AlarmName = type.ToString(), AlarmType = type, StartDateTime = DateTime.Now.AddDays(-daysAgo), EndDateTime = DateTime.Now, Device = device });
            var filter = new AlarmFilterModalViewModel(_viewManager.Object, new AlarmLogService(TestDatabase.NewContext()));

            filter.TypesSelected.Remove(AlarmType.VideoMotion.ToString());
            filter.ConfirmCommand.Execute(null);

            var found = Assert.Single(filter.FilteredAlarmLogs);
            Assert.Equal(AlarmType.AlarmLocal, found.AlarmType);
            Assert.Equal(DateTime.Today, found.StartDateTime.Date);
            _viewManager.Verify(v => v.CloseModal(filter, true, false));
        }
    }

    /// <summary>
    /// A view manager whose confirmations answer yes and whose Invoke runs the action at once.
    /// </summary>
    internal static class ViewManagerMock
    {
        /// <summary>
        /// Installs the presentation framework shim before the mock is built, then makes
        /// ShowConfirmationModal call its callback with true and return true, so every delete or
        /// save that asks for confirmation goes ahead without a dialog.
        /// </summary>
        public static Mock<IViewManager> New()
        {
            PresentationFrameworkShim.Install();
            var viewManager = new Mock<IViewManager>();
            viewManager.Setup(v => v.ShowConfirmationModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, Action<bool>, bool, string, string>((title, message, callback, bold, message1, message2) => callback(true))
                .Returns(true);
            InvokeOneAtATime(viewManager);
            return viewManager;
        }

        /// <summary>
        /// Invoke runs the action at once, one at a time, as the window's dispatcher runs them: reloads
        /// from news on several threads do not interleave. A test's own clicks lock the mock to run
        /// between them.
        /// </summary>
        public static void InvokeOneAtATime(Mock<IViewManager> viewManager)
        {
            // Locking on the mock object makes it the one gate shared with WindowContext, so
            // Invoke actions and resumed awaits run one after another, never together.
            viewManager.Setup(v => v.Invoke(It.IsAny<Action>(), It.IsAny<System.Windows.Threading.DispatcherPriority>()))
                .Callback<Action, System.Windows.Threading.DispatcherPriority>((action, priority) => { lock (viewManager) action(); });
        }

        /// <summary>
        /// The window's thread for a click that awaits: what follows the await runs under the mock's lock,
        /// one at a time with Invoke's news, as both run on the window's dispatcher.
        /// </summary>
        public sealed class WindowContext : System.Threading.SynchronizationContext
        {
            private readonly Mock<IViewManager> _viewManager;
            public WindowContext(Mock<IViewManager> viewManager) => _viewManager = viewManager;
            /// <summary>
            /// The callback runs on a thread pool thread but only while holding the mock's lock, so
            /// code after an await in a click cannot overlap an Invoke action.
            /// </summary>
            public override void Post(System.Threading.SendOrPostCallback callback, object state) =>
                System.Threading.ThreadPool.QueueUserWorkItem(s => { lock (_viewManager) callback(s); }, state);
        }
    }
}
