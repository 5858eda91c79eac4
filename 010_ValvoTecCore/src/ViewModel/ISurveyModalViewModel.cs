/*
 * Contract for a survey modal that holds a single custom tab item and a stored do-not-show choice.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    public interface ISurveyModalViewModel : IModalViewModel,
        IViewModelBase
    {
        //Property

        bool OldCheckDontShow { get; set; }

        CustomTabItem CustomTabItem { get; set; }

        /// <summary>
        /// Sets the single custom tab item.
        /// </summary>
        void AddCustomTabItem(CustomTabItem customTabItem);
    }
}
