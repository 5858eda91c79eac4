/*
 * Code-behind for the new-alarm dialog that disables every tab item once the tab control has
 * loaded, so tabs cannot be selected by clicking them.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Alarms
{
	/// <summary>
	/// Interaction logic for NewAlarmModalView.xaml
	/// </summary>
	public partial class NewAlarmModalView : BaseWindow
    {
        public NewAlarmModalView()
		{
			this.InitializeComponent();
		}

        private void tabControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (TabItem tab in tabControl.Items)
            {
                tab.IsEnabled = false;
            }
        }
    }
}
