/*
 * Map list tab contract: an observable collection of Map objects with add, edit, delete and open
 * commands.
 */
using ValvoTec.Model;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface IMapViewModel : ITabViewModel
	{
		ObservableCollection<Map> Maps { get; set; }

		ICommand AddMapCommand { get; }
		ICommand EditMapCommand { get; }
		ICommand DeleteMapCommand { get; }
		ICommand OpenMapCommand { get; }
	}
	#endregion
}
