using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Text;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Authentication
{
    /// <summary>
    /// Sign-in to the unique account in the browser: the sign-in page is opened, the grant it sends back
    /// to this computer is exchanged for the account's tokens.
    /// </summary>
    public class LoginWebViewModel : ILoginWebViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly ICallazoUniqueAccountService _uniqueAccountService;

        public LoginWebViewModel(IViewManager viewManager, ICallazoUniqueAccountService uniqueAccountService)
        {
            _viewManager = viewManager;
            _uniqueAccountService = uniqueAccountService;
        }

        public bool IsSuccess { get; set; }

        /// <summary>
        /// With confirmLogin the page validates a password reset, which may come back without a grant.
        /// </summary>
        public async Task<bool> Start_Navigation(bool confirmLogin = false)
        {
            var request = _uniqueAccountService.GenerateUriRequest();
            var grant = _uniqueAccountService.StartListener();
            _viewManager.OpenLink(request.RequestUri);
            await grant;
            IsSuccess = await _uniqueAccountService.ExchangeToken(confirmLogin);
            if (IsSuccess)
            {
                _uniqueAccountService.StartTimedValidation();
            }
            return IsSuccess;
        }

        /// <summary>
        /// The claims of a token (its middle, base64url JSON part), names in any case.
        /// </summary>
        public Hashtable GetUserInformation(string t)
        {
            var information = new Hashtable(StringComparer.OrdinalIgnoreCase);
            var parts = t?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return information;
            }
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            foreach (var claim in JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload))).Properties())
            {
                information[claim.Name] = claim.Value.Type == JTokenType.String ? (object)(string)claim.Value : claim.Value.ToString();
            }
            return information;
        }

        public void Start_WebBrowserAccount()
        {
            throw new NotSupportedException(nameof(Start_WebBrowserAccount));
        }

        public bool TokenValidate(string t, string x)
        {
            throw new NotSupportedException(nameof(TokenValidate));
        }

        public void RegisterUser()
        {
            throw new NotSupportedException(nameof(RegisterUser));
        }

        public string BrowserSelected()
        {
            throw new NotSupportedException(nameof(BrowserSelected));
        }
    }
}
