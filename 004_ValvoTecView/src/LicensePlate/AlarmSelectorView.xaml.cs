/*
 * Code-behind for an alarm selector window whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.View.Controls;
using ValvoTec.View.Styles;
using System.Windows.Threading;

namespace ValvoTec.View.LicensePlate
{
	public partial class AlarmSelectorView : BaseWindow
	{
		public AlarmSelectorView()
		{
			InitializeComponent();
		}
	}
}
