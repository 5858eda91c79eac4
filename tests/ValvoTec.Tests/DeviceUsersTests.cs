/*
 * Checks that a device's own users and groups can be listed, added, edited and deleted through the
 * account settings view model, against a simulated device. A class fixture builds an Autofac
 * container with the real adapters and settings service, connects one device for the whole class
 * and disconnects it on dispose. Each test instance mocks the view manager so that opening the
 * user or group window builds that modal on the same mock, loads it, runs the test's fill
 * delegate, executes Save, and reports OK only if the modal closed itself. A fresh Accounts() call
 * re-reads what the device kept. Refusals by the device are counted through one warning message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.P2PSDK;
using ValvoTec.Service;
using ValvoTec.ViewModel.DeviceSettings;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// One adapter and one connected device for the class: each adapter and device the Melnonex
    /// adapter connects keeps a thread of the pool for its task queue.
    /// </summary>
    public class DeviceUsersFixture : IDisposable
    {
        /// <summary>
        /// Owns the single-instance adapters, so it is disposed only after Dispose has used the
        /// adapter to disconnect the device.
        /// </summary>
        private readonly IContainer _container;
        public IDeviceSettingsService Settings { get; }
        public Device Device { get; }

        public DeviceUsersFixture()
        {
            // Runs before the container is built, so it is already in place for everything
            // resolved afterwards.
            PresentationFrameworkShim.Install();
            var builder = new ContainerBuilder();
            // Keyed and single-instance: the adapter that connects the device in the constructor
            // is the same instance that Dispose resolves to disconnect it.
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            // A LINQ-to-Mocks setup, so GetCurrentSettings returns a default SystemSettings
            // instead of null.
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>();
            _container = builder.Build();
            // Resolved once here and shared by every test in the class through the Settings
            // property.
            Settings = _container.Resolve<IDeviceSettingsService>();
            var device = new Device { Id = 16500, Name = "sim", Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex };
            // Blocks on Result until the connection completes, and keeps the Device the adapter
            // returns rather than the local one; Dispose hands that same object back.
            Device = _container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnonex).ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Result;
        }

        public void Dispose()
        {
            // Waits for the disconnect to finish before the container, and with it the adapter, is
            // disposed.
            _container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnonex).DisconnectDeviceAsync(Device).Wait();
            _container.Dispose();
        }
    }

    /// <summary>
    /// A device's own users and groups through the account settings modal and the user and group
    /// modals it opens, over the real DeviceSettingsService and the simulated device's Melnonex
    /// adapter; the mocked view manager runs each modal as ViewManager does (Load, the user's input,
    /// Save, the callback with the result). The device keeps its users for the whole process, so
    /// each test names its own.
    /// </summary>
    [Collection("Database")]
    public class DeviceUsersTests : IClassFixture<DeviceUsersFixture>
    {
        private readonly IDeviceSettingsService _settings;
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly Device _device;
        /// <summary>
        /// Every modal passed to CloseModal with the OK flags lands here. Show checks membership to
        /// decide whether a modal saved.
        /// </summary>
        private readonly List<IModalViewModel> _closed = new List<IModalViewModel>();
        /// <summary>
        /// Set by each test before it runs a command that opens a window. The mocked window reads
        /// the field when it is called, so the most recent assignment applies.
        /// </summary>
        private Action<DeviceSettingsUserViewModel> _fillUser;
        private Action<DeviceSettingsUserGroupViewModel> _fillGroup;

        public DeviceUsersTests(DeviceUsersFixture fixture)
        {
            _settings = fixture.Settings;
            _device = fixture.Device;
            // Only calls with the flags true and false match, so only those are recorded. Any
            // other call gets Moq's default false and is not recorded.
            _viewManager.Setup(v => v.CloseModal(It.IsAny<IModalViewModel>(), true, false)).Callback<IModalViewModel, bool, bool>((m, r, c) => _closed.Add(m)).Returns(true);
            // Every confirmation is answered yes at once, so delete commands go ahead without
            // input.
            _viewManager.Setup(v => v.ShowConfirmationModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), false, null, null))
                .Callback<string, string, Action<bool>, bool, string, string>((t, m, callback, b, m1, m2) => callback(true)).Returns(true);
            _viewManager.Setup(v => v.ShowDeviceSettingsUserWindow(It.IsAny<AccountSettings>(), It.IsAny<UserInfo>(), It.IsAny<Action<bool, UserInfo>>()))
                .Callback<AccountSettings, UserInfo, Action<bool, UserInfo>>((accounts, user, callback) =>
                {
                    // The modal is built on the same mocked view manager, so its own warnings,
                    // confirmations and CloseModal calls go through the setups above.
                    var modal = new DeviceSettingsUserViewModel(_viewManager.Object) { AccountSettings = accounts, UserInfo = user };
                    // Arguments are evaluated left to right: Show saves first, and only then is
                    // modal.UserInfo read, so the callback gets the edited user.
                    callback(Show(modal, () => _fillUser(modal), modal.SaveCommand), modal.UserInfo);
                });
            _viewManager.Setup(v => v.ShowDeviceSettingsUserGroupWindow(It.IsAny<AccountSettings>(), It.IsAny<GroupInfo>(), It.IsAny<Action<bool, GroupInfo>>()))
                .Callback<AccountSettings, GroupInfo, Action<bool, GroupInfo>>((accounts, group, callback) =>
                {
                    var modal = new DeviceSettingsUserGroupViewModel(_viewManager.Object) { AccountSettings = accounts, GroupInfo = group };
                    // Same flow as the user window, with the group modal and its GroupInfo.
                    callback(Show(modal, () => _fillGroup(modal), modal.SaveCommand), modal.GroupInfo);
                });
        }

        /// <summary>
        /// The modal opened, filled and saved: true when it closed itself with OK.
        /// </summary>
        private bool Show(ViewModel.ModalViewModelBase modal, Action fill, System.Windows.Input.ICommand save)
        {
            // Load runs before fill so that the permissions and groups the fill touches already
            // exist. A modal that refuses its input shows a warning instead of closing, so Show
            // returns false.
            modal.Load();
            fill();
            save.Execute(null);
            return _closed.Contains(modal);
        }

        private DeviceAccountSettingsViewModel Accounts()
        {
            // Each call builds and loads a new view model from the device. Tests call it again to
            // see what the device holds, not the list cached in an earlier view model.
            var viewModel = new DeviceAccountSettingsViewModel(_viewManager.Object, _settings) { Device = _device };
            viewModel.Load();
            return viewModel;
        }

        /// <summary>
        /// "u" plus the first 12 hex digits of a dash-free GUID gives a 13-character name. This
        /// matters because the device keeps users from earlier tests.
        /// </summary>
        private static string NewName() => "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
        /// <summary>
        /// FirstOrDefault returns null when the name is absent, which the delete tests rely on.
        /// </summary>
        private static UserInfo User(DeviceAccountSettingsViewModel accounts, string name) => accounts.AccountSettings.DeviceUsers.FirstOrDefault(u => u.Username == name);
        private static GroupInfo Group(DeviceAccountSettingsViewModel accounts, string name) => accounts.AccountSettings.DeviceGroups.FirstOrDefault(g => g.GroupName == name);
        /// <summary>
        /// First throws when no permission has that name, which fails the test. Only that child is
        /// checked.
        /// </summary>
        private static void Check(CheckItemTree<PermissionType> permissions, string name) => permissions.Children.First(c => c.Content.Name == name).IsChecked = true;

        private void AddUser(DeviceAccountSettingsViewModel accounts, string name)
        {
            // Both password fields match and only "Live" is checked. NewUserCommand then opens the
            // mocked window, which applies this delegate.
            _fillUser = m => { m.UserInfo.Username = name; m.Password = m.PasswordConfirmation = "senha1"; Check(m.Permissions, "Live"); };
            accounts.NewUserCommand.Execute(null);
        }

        private void AddGroup(DeviceAccountSettingsViewModel accounts, string name)
        {
            // The group gets only the "Playback" permission.
            _fillGroup = m => { m.GroupInfo.GroupName = name; Check(m.Permissions, "Playback"); };
            accounts.NewGroupCommand.Execute(null);
        }

        /// <summary>
        /// This warning is what the view model shows when the device refuses a save. Tests pass
        /// Never or an exact count.
        /// </summary>
        private void VerifyFailure(Times times) => _viewManager.Verify(v => v.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device", null, false, null, null, "ConfirmButton", true), times);

        [Fact]
        public void Users_TheModalListsTheDevicesUsers_AndANewUserIsHeldByTheDevice()
        {
            var accounts = Accounts();
            // The simulated device supports account settings, so the modal is not in its
            // unsupported state.
            Assert.False(accounts.IsUnsupported);
            Assert.Equal("admin", User(accounts, "admin").GroupInfo.GroupName);
            var name = NewName();

            AddUser(accounts, name);

            // Read back through a fresh load, so the group, password and permission asserted next
            // are the device's values.
            var held = User(Accounts(), name);
            Assert.Equal(("admin", "senha1"), (held.GroupInfo.GroupName, held.Password));
            Assert.Equal(new[] { "Live" }, held.PermissionList.Select(p => p.Name));
            // The view model that ran the command also lists the new user, so adding refreshed its
            // own list.
            Assert.NotNull(User(accounts, name));
            VerifyFailure(Times.Never());
        }

        [Fact]
        public void Users_AnEditedUserMovesToANewGroupWithANewPassword_ThatTheDeviceHolds()
        {
            var accounts = Accounts();
            string name = NewName(), group = NewName();
            AddUser(accounts, name);
            AddGroup(accounts, group);
            Assert.Equal(new[] { "Playback" }, Group(Accounts(), group).PermissionList.Select(p => p.Name));

            // The edit moves the user to the new group, checks "Playback", sets a description and
            // changes the password in one save.
            _fillUser = m =>
            {
                m.SelectedUserGroup = m.Groups.First(g => g.GroupName == group);
                Check(m.Permissions, "Playback");
                m.UserInfo.Description = "portaria";
                m.Password = m.PasswordConfirmation = "senha2";
            };
            accounts.EditUserCommand.Execute(User(accounts, name));

            var held = User(Accounts(), name);
            Assert.Equal((group, "portaria", "senha2"), (held.GroupInfo.GroupName, held.Description, held.Password));
            // After the move the device reports only "Playback", not the "Live" the user was
            // created with.
            Assert.Equal(new[] { "Playback" }, held.PermissionList.Select(p => p.Name));
            VerifyFailure(Times.Never());
        }

        [Fact]
        public void Groups_AnEditedGroupIsHeld_AndADeletedOneIsGone()
        {
            var accounts = Accounts();
            var group = NewName();
            AddGroup(accounts, group);

            _fillGroup = m => { m.GroupInfo.Description = "turno"; Check(m.Permissions, "Backup"); };
            accounts.EditGroupCommand.Execute(Group(accounts, group));
            var held = Group(Accounts(), group);
            Assert.Equal("turno", held.Description);
            // The group's existing permission comes first and the one checked in the edit second.
            Assert.Equal(new[] { "Playback", "Backup" }, held.PermissionList.Select(p => p.Name));

            // The GroupInfo comes from the original view model. The delete runs because the mocked
            // confirmation answers yes.
            accounts.DeleteGroupCommand.Execute(Group(accounts, group));
            Assert.Null(Group(Accounts(), group));
            VerifyFailure(Times.Never());
        }

        [Fact]
        public void Users_ADeletedUserIsGoneFromTheDevice()
        {
            var accounts = Accounts();
            var name = NewName();
            AddUser(accounts, name);

            accounts.DeleteUserCommand.Execute(User(accounts, name));

            Assert.Null(User(Accounts(), name));
            // Deleting one user leaves the built-in "admin" user in place.
            Assert.NotNull(User(accounts, "admin"));
            VerifyFailure(Times.Never());
        }

        [Fact]
        public void Users_InvalidValuesTheModalsCheckAreRefusedAndNotSent()
        {
            var accounts = Accounts();
            var name = NewName();
            var groups = accounts.AccountSettings.DeviceGroups.Count;

            // The passwords differ, so the user modal refuses to save. Next, a blank group name
            // and the taken name "admin" are each refused by the group modal.
            _fillUser = m => { m.UserInfo.Username = name; m.Password = "senha1"; m.PasswordConfirmation = "senha2"; Check(m.Permissions, "Live"); };
            accounts.NewUserCommand.Execute(null);
            AddGroup(accounts, " ");
            AddGroup(accounts, "admin");

            // Each verify expects exactly one of the three refusals. The password warning passes
            // its two strings in the opposite order to the other two.
            _viewManager.Verify(v => v.ShowWarningMessageModal("USER_ERROR_PASSWORD_DIFF", "ERROR", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("ERROR", "ALREADY_EXISTS_DEVICE", null, false, null, null, "ConfirmButton", true));
            var held = Accounts();
            Assert.Null(User(held, name));
            // Nothing refused by the modals reached the device: the user is absent and the group
            // count is unchanged.
            Assert.Equal(groups, held.AccountSettings.DeviceGroups.Count);
            VerifyFailure(Times.Never());
        }

        [Fact]
        public void Users_WhatTheDeviceRefusesShowsTheFailure()
        {
            var accounts = Accounts();
            var name = NewName();
            AddUser(accounts, name);
            // The UserInfo object outlives its deletion, so deleting it again sends the device a
            // user it no longer has.
            var stale = User(accounts, name);
            accounts.DeleteUserCommand.Execute(stale);
            VerifyFailure(Times.Never());

            // a user that is no longer there, a name the device already has, a group that still has users
            accounts.DeleteUserCommand.Execute(stale);
            // All three requests pass the modals but are refused by the device, so each one shows
            // the failure warning once.
            AddUser(accounts, "admin");
            accounts.DeleteGroupCommand.Execute(Group(accounts, "admin"));

            VerifyFailure(Times.Exactly(3));
            var held = Accounts();
            // The refused requests changed nothing: there is still one "admin" user and the
            // "admin" group remains.
            Assert.Single(held.AccountSettings.DeviceUsers, u => u.Username == "admin");
            Assert.NotNull(Group(held, "admin"));
        }
    }
}
