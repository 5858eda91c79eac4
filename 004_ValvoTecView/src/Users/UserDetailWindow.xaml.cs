/*
 * A user detail dialog built on BaseWindow. It blocks typed characters other than ASCII letters,
 * digits and hyphens. It copies each password box into the UserDetailViewModel, since those boxes
 * are not bound. It keeps a header checkbox in SystemTreeView in step with the enabled permission
 * items: first after content renders, then on each checkbox change.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.Users;

namespace ValvoTec.View.Users {

    public partial class UserDetailWindow : BaseWindow {

        public UserDetailWindow() {
            InitializeComponent();
        }

        #region validation handlers
        private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {
            // The character class matches anything other than ASCII letters, digits and hyphen, so
            // input such as "a_" is refused by marking it handled.
            Regex regex = new Regex("[^a-zA-Z0-9-]");

            if (regex.IsMatch(e.Text))
                e.Handled = true;
        }

        /// <summary>
        /// The password boxes give their text to the view model, which cannot bind them.
        /// </summary>
        private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e) {
            // The cast throws if DataContext is not a UserDetailViewModel.
            var viewModel = (UserDetailViewModel)DataContext;
            var password = ((PasswordBox)sender).Password;

            // Any password box other than the old and new ones writes the confirmation.
            if (sender == oldPasswordTextBox)
                viewModel.OldPassword = password;
            else if (sender == newPasswordTextBox)
                viewModel.NewPassword = password;
            else
                viewModel.NewPasswordConfirmation = password;
        }
        #endregion

        #region Tree View Check
        private void CheckBox_Changed(object sender, System.Windows.RoutedEventArgs e) {
            // The header checkbox sits inside the tree view's header template, so it is reached
            // through two template lookups.
            ContentPresenter item = this.SystemTreeView.Template.FindName("PART_Header", this.SystemTreeView) as ContentPresenter;
            CheckBox headerCheckbox = (CheckBox)item.ContentTemplate.FindName("HeaderCheckbox", item);
            bool allNotChecked = true;
            bool allChecked = true;

            // Only enabled items count: none checked gives false, all checked gives true, a mix
            // gives null (indeterminate); with no enabled items the result is false. For example,
            // two of three enabled items checked gives null.
            foreach (var childItem in SystemTreeView.Items) {
                var checkItemPermission = ((CheckItem<ValvoTec.Model.Permissions.SystemPermission>)childItem);

                if (checkItemPermission.IsEnabled) {

                    if (checkItemPermission.IsChecked) {
                        allNotChecked = false;
                    } else {
                        allChecked = false;
                    }

                }

            }
            if (allNotChecked) {
                headerCheckbox.IsChecked = false;
            } else if (allChecked) {
                headerCheckbox.IsChecked = true;
            } else
                headerCheckbox.IsChecked = null;

        }

        private void OnContentRendered(object sender, System.EventArgs e) {
            // The arguments are unused, so nulls are passed to set the header once the templates
            // exist.
            CheckBox_Changed(null, null);
        }
        #endregion
    }
}
