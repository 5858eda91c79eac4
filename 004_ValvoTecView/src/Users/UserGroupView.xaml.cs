/*
 * A user group window built on BaseWindow. It refuses typed characters other than ASCII letters,
 * digits and hyphens. It keeps a tri-state header checkbox in SystemTreeView matched to the
 * enabled permission items, after content renders and on each checkbox change.
 */
using System.Text.RegularExpressions;
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Users
{
    /// <summary>
    /// Interaction logic for UserGroupView.xaml
    /// </summary>
    public partial class UserGroupView : BaseWindow
    {
        public UserGroupView()
        {
            InitializeComponent();
        }

        #region validation handlers
        private void OnPreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Text containing any character outside letters, digits and hyphen is marked handled
            // and not entered.
            Regex regex = new Regex("[^a-zA-Z0-9-]");

            if (regex.IsMatch(e.Text))
                e.Handled = true;
        }
        #endregion

        #region Tree View Check
        private void CheckBox_Changed(object sender, System.Windows.RoutedEventArgs e)
        {
            // The header checkbox is found inside the tree view's header template through two
            // lookups.
            ContentPresenter item = this.SystemTreeView.Template.FindName("PART_Header", this.SystemTreeView) as ContentPresenter;
            CheckBox headerCheckbox = (CheckBox)item.ContentTemplate.FindName("HeaderCheckbox", item);
            bool allNotChecked = true;
            bool allChecked = true;

            // Disabled items are ignored; each enabled item clears one of the two flags, so a mix
            // clears both.
            foreach (var childItem in SystemTreeView.Items)
            {
                var checkItemPermission = ((CheckItem<ValvoTec.Model.Permissions.SystemPermission>)childItem);

                if (checkItemPermission.IsEnabled)
                {

                    if (checkItemPermission.IsChecked)
                    {
                        allNotChecked = false;
                    }
                    else { 
                        allChecked = false;
                    }
                
                }

            }
            // No enabled items leaves allNotChecked true and unchecks the header; all checked sets
            // true; a mix sets null.
            if (allNotChecked)
            {
                headerCheckbox.IsChecked = false;
            }

            else if (allChecked)
            {
                headerCheckbox.IsChecked = true;
            }

            else
                headerCheckbox.IsChecked = null;
            
        }

        private void OnContentRendered(object sender, System.EventArgs e)
        {
            // Nulls are passed since the handler does not read its arguments.
            CheckBox_Changed(null, null);
        }
        #endregion
    }
}
