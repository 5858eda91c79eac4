/*
 * Loads its XAML layout and adds no code of its own beyond BaseWindow.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Devices
{
	/// <summary>
	/// Interaction logic for RegisterServerConfiguredWindow.xaml
	/// </summary>
	public partial class RegisterServerConfiguredWindow : BaseWindow
	{
		public RegisterServerConfiguredWindow()
		{
			InitializeComponent();
		}
	}
}
