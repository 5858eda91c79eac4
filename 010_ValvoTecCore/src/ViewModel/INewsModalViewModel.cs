/*
 * Modal view model contract holding a BindingList of tabs, a current tab and a method that adds a
 * tab. BindingList raises ListChanged on changes.
 */
using ValvoTec.Core.Wrappers;
using System.ComponentModel;

namespace ValvoTec.Core.ViewModel
{
    public interface INewsModalViewModel : IModalViewModel
    {
        BindingList<CustomTabItem> Tabs { get; }
        CustomTabItem Tab { get; set; }
        void AddCustomTabItem(CustomTabItem customTabItem);
    }
}
