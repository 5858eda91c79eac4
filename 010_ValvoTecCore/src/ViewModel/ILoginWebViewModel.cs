/*
 * Web login contract that, unlike the other view model interfaces here, extends no base interface;
 * Start_Navigation is asynchronous and confirmLogin defaults to false.
 */
using System.Collections;
using System.Threading.Tasks;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces
    public interface ILoginWebViewModel
    {
        Task<bool> Start_Navigation(bool confirmLogin = false);
        void Start_WebBrowserAccount();
        bool TokenValidate(string t, string x);
        Hashtable GetUserInformation(string t);
        bool IsSuccess { get; set; }
        void RegisterUser();
        string BrowserSelected();
    }
    #endregion

}
