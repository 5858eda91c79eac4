using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.View.Styles;

namespace ValvoTec.View.LicensePlate
{
	public partial class AccessListView : BaseWindow
	{
		/// <summary>
		/// The layout, a radio button above a data grid, comes wholly from the markup.
		/// </summary>
		public AccessListView()
		{
			InitializeComponent();
		}
	}
}
