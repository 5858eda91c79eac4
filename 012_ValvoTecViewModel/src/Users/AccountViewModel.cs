/*
 * Manages an account tab that shows users and user groups as checkable items loaded from the user
 * and group services. Commands bound to the view either open detail windows through the view
 * manager or start a deletion, and every path that changes data ends in RefreshAccountView, which
 * rebuilds both lists from the services. Deletions first check the selection, then ask for
 * confirmation, and call the services only inside the confirmation callback.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Users
{
    public class AccountViewModel : TabViewModel, IAccountViewModel
    {
        private IUserService _userService;
        private IUserGroupService _userGroupService;

        private ObservableCollection<CheckItem<User>> _userList;
        /// <summary>
        /// The setter only swaps the reference, so later refreshes and deletions work on whatever
        /// collection was assigned last.
        /// </summary>
        public ObservableCollection<CheckItem<User>> UserList
        {
            get => _userList;
            set => _userList = value;
        }

        private ObservableCollection<CheckItem<UserGroup>> _userGroupList;
        public ObservableCollection<CheckItem<UserGroup>> UserGroupList
        {
            get => _userGroupList;
            set => _userGroupList = value;
        }


        /// <summary>
        /// Each read of a command property builds a new DelegateCommand around the matching private
        /// action method.
        /// </summary>
        public ICommand NewUserCommand => new DelegateCommand(NewUser);
        public ICommand EditUserCommand => new DelegateCommand(EditUser);
        public ICommand DeleteUserCommand => new DelegateCommand(DeleteUser);
        public ICommand DeleteSingleUserCommand => new DelegateCommand(DeleteSingleUser);


        public ICommand NewUserGroupCommand => new DelegateCommand(NewUserGroup);
        public ICommand EditUserGroupCommand => new DelegateCommand(EditUserGroup);
        public ICommand DeleteUserGroupCommand => new DelegateCommand(DeleteUserGroup);
        public ICommand DeleteSingleUserGroupCommand => new DelegateCommand(DeleteSingleUserGroup);
        public ICommand SelectAllUsersCommand => new DelegateCommand(SelectAllUsers);
        public ICommand SelectAllUserGroupsCommand => new DelegateCommand(SelectAllUserGroups);

        /// <summary>
        /// Both collections must exist before RefreshAccountView runs, because it calls Clear on
        /// them and would fail on null.
        /// </summary>
        public AccountViewModel(IViewManager viewManager, IUserService userService, IUserGroupService userGroupService)
            : base(viewManager)
            {
            _userService = userService;
            _viewManager = viewManager;
            _userGroupService = userGroupService;

            _userList = new ObservableCollection<CheckItem<User>>();
            _userGroupList = new ObservableCollection<CheckItem<UserGroup>>();

            RefreshAccountView();
        }

        #region methods

        /// <summary>
        /// The input is materialized once so it is not enumerated again across the checks and the
        /// callback. A single admin or the logged-in user in the selection stops the whole deletion
        /// rather than skipping that entry: selecting three users where one is an admin deletes
        /// none of them.
        /// </summary>
        private void DeleteUsers(IEnumerable<User> list)
        {
            var selectedUsers = list as IList<User> ?? list.ToList();
            if (!selectedUsers.Any())
            {
                _viewManager.ShowWarningMessageModal(Resource.DeleteUsersItem, Resource.NotSelectedUsers);
                return;
            }

            foreach (var user in selectedUsers)
            {
                if (!user.IsNotAdmin)
                {
                    _viewManager.ShowWarningMessageModal(Resource.ErrorDeletedUsersTitle, Resource.AdminUsersCannotBeDeleted);
                    return;
                }

                if (user.Id.Equals(UserState.LoggedUser.Id))
                {
                    _viewManager.ShowWarningMessageModal(Resource.ErrorDeletedUsersTitle,
                        Resource.ErrorDeletedUsersMessage);
                    return;
                }
            }

            // More than one selected user picks the plural confirmation text.
            var message = selectedUsers.ToList().Count > 1 ? Resource.DeletedUsersMessages : Resource.DeletedUsersMessage;
            _viewManager.ShowConfirmationModal(Resource.DeleteUsersItem, message,
                b =>
                {
                    // Nothing is deleted unless the confirmation callback receives true; each user
                    // is removed through the service by Id, its row is dropped from UserList by
                    // matching Content, and the final refresh reloads both lists from the
                    // services.
                    if (b)
                    {
                        foreach (var user in selectedUsers)
                        {
                            _userService.Delete(user.Id);
                            var selectedUser = UserList.FirstOrDefault(i => i.Content.Equals(user));
                            UserList.Remove(selectedUser);
                        }

                        RefreshAccountView();
                    }
                });
        }

        /// <summary>
        /// Unlike user deletion, a group that still has users does not stop the operation; it is
        /// left out of deleteableUsers and reported after confirmation. Only an admin group aborts
        /// everything.
        /// </summary>
        private void DeleteUserGroups(IEnumerable<UserGroup> list)
        {
            var selectedUserGroups = list as IList<UserGroup> ?? list.ToList();
            if (!selectedUserGroups.Any())
            {
                _viewManager.ShowMessageModal(Resource.DeleteUsersItem, Resource.NotSelectedUserGroups);
                return;
            }

            var isRelatedWithUser = false;
            List<UserGroup> deleteableUsers = new List<UserGroup>();

            foreach (var userGroup in selectedUserGroups)
            {
                if (!userGroup.IsNotAdmin)
                {
                    _viewManager.ShowWarningMessageModal(Resource.DeleteUserGroupsItem, Resource.AdminUserGroupsCannotBeDeleted);
                    return;
                }

                // A group counts as deletable when Users is null or empty.
                if (userGroup.Users != null && userGroup.Users.Count != 0)
                {
                    isRelatedWithUser = true;
                }
                else
                {
                    deleteableUsers.Add(userGroup);
                }
            }

            // The count behind the message includes every selected group, also those that will be
            // skipped. Selecting group A with two users and group B with none shows the plural
            // text, deletes only B, then shows the warning because of A.
            string message = selectedUserGroups.ToList().Count > 1 ? Resource.DeletedUserGroupsMessages : Resource.DeletedUserGroupsMessage;

            _viewManager.ShowConfirmationModal(Resource.DeleteUsersItem, message,
                b =>
                {
                    if (b)
                    {
                        foreach (var userGroup in deleteableUsers)
                        {
                            _userGroupService.Delete(userGroup.Id);
                            var selectedUserGroup = UserGroupList.FirstOrDefault(i => i.Content.Equals(userGroup));
                            UserGroupList.Remove(selectedUserGroup);
                        }

                        if (isRelatedWithUser)
                        {
                            _viewManager.ShowWarningMessageModal(Resource.DeleteUserGroupsItem, Resource.UnDeletedUsersWarning);
                        }

                        RefreshAccountView();
                    }
                });
        }

        /// <summary>
        /// Every reload creates fresh items with the check flag false, so any existing check marks
        /// are lost. The third argument is the entry's IsNotAdmin flag, which gives admin entries
        /// false in that position.
        /// </summary>
        private void RefreshAccountView()
        {
            UserList.Clear();
            foreach (var user in _userService.GetAll())
            {
                UserList.Add(new CheckItem<User>(user, false, user.IsNotAdmin));
            }

            UserGroupList.Clear();
            foreach (var userGroup in _userGroupService.GetAll())
            {
                UserGroupList.Add(new CheckItem<UserGroup>(userGroup, false, userGroup.IsNotAdmin));
            }
        }

        #endregion
        
        #region commandactions

        /// <summary>
        /// The callback reloads the lists without looking at its argument.
        /// </summary>
        private void NewUser(object obj)
        {
            _viewManager.ShowUserDetailWindow(new User(), a =>
            {
                RefreshAccountView();
            });
        }

        /// <summary>
        /// Parameters that are not CheckItem&lt;User&gt; are ignored. The window receives the
        /// Content object itself, and the lists are reloaded after it reports back.
        /// </summary>
        private void EditUser(object obj)
        {
            if (obj is CheckItem<User>)
            {
                var user = (CheckItem<User>) obj;
                _viewManager.ShowUserDetailWindow(user.Content, a =>
                {
                    RefreshAccountView();
                });
            }
        }

        /// <summary>
        /// ToList takes a snapshot of the checked users before the deletion callback modifies
        /// UserList.
        /// </summary>
        private void DeleteUser(object obj)
        {
            DeleteUsers(UserList.Where(i => i.IsChecked).Select(i => i.Content).ToList());
        }

        /// <summary>
        /// A single row is wrapped in a list so it goes through the same admin, logged-user and
        /// confirmation checks.
        /// </summary>
        private void DeleteSingleUser(object obj)
        {
            if (obj is CheckItem<User>)
            {
                DeleteUsers(new List<User>() {((CheckItem<User>) obj).Content});
            }
        }

        private void NewUserGroup(object obj)
        {
            _viewManager.ShowUserGroupWindow(new UserGroup(), a =>
            {
                RefreshAccountView();
            });
        }

        /// <summary>
        /// Admin groups get a warning instead of the edit window; EditUser has no such check.
        /// </summary>
        private void EditUserGroup(object obj)
        {
            if (obj is CheckItem<UserGroup>)
            {
                var userGroup = ((CheckItem<UserGroup>) obj).Content;
                if (userGroup.IsNotAdmin)
                {
                    _viewManager.ShowUserGroupWindow(userGroup, a =>
                    {
                        RefreshAccountView();
                    });
                }
                else
                {
                    _viewManager.ShowWarningMessageModal(Resource.InformationLabel, Resource.AdminUserGroupsCannotBeEdit);
                }
            }
        }

        /// <summary>
        /// The checked groups are copied into a list first, so DeleteUserGroups does not read
        /// UserGroupList while its callback removes rows from it.
        /// </summary>
        private void DeleteUserGroup(object obj)
        {
            DeleteUserGroups(UserGroupList.Where(i => i.IsChecked).Select(i => i.Content).ToList());
        }

        private void DeleteSingleUserGroup(object obj)
        {
            if (obj is CheckItem<UserGroup>)
            {
                DeleteUserGroups(new List<UserGroup>() {((CheckItem<UserGroup>) obj).Content});
            }
        }

        /// <summary>
        /// The parameter is cast to bool?, so only true checks items while null or false clears
        /// them; a parameter of any other type fails the cast. Items whose IsEnabled is false keep
        /// their current state.
        /// </summary>
        private void SelectAllUsers(object obj)
        {
            var isChecked = ((bool?) obj) == true;
            foreach (var user in UserList)
            {
                if (user.IsEnabled)
                {
                    user.IsChecked = isChecked;
                }
            }
        }

        /// <summary>
        /// Same rule as SelectAllUsers, applied to UserGroupList.
        /// </summary>
        private void SelectAllUserGroups(object obj)
        {
            var isChecked = ((bool?) obj) == true;
            foreach (var userGroup in UserGroupList)
            {
                if (userGroup.IsEnabled)
                {
                    userGroup.IsChecked = isChecked;
                }
            }
        }

        #endregion
    }
}
