/*
 * Code-behind for an access list window that loads its XAML and lets Enter in the plate box run
 * the view model's add-plate command.
 */
using System.Windows.Controls;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.View.Styles;

namespace ValvoTec.View.LicensePlate
{
	public partial class AccessListView : BaseWindow
	{
		public AccessListView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Enter adds the plate typed, as the Adicionar button does.
		/// </summary>
		private void PlateText_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Nothing happens for other keys or when the DataContext is not an
			// INewAccessListViewModel; the raw box text is passed as the parameter.
			if (e.Key == System.Windows.Input.Key.Enter && DataContext is Core.ViewModel.INewAccessListViewModel viewModel)
			{
				viewModel.AddPlateCommand.Execute(PlateText.Text);
			}
		}
	}
}
