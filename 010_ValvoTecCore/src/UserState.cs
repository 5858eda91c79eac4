/*
 * Holds the logged-in user for the whole process; setting a non-null user also writes its UserName
 * into the NLog configuration variable "user".
 */
using NLog;
using ValvoTec.Model;

namespace ValvoTec.Core
{
    public static class UserState
    {
        private static User _user;
        public static User LoggedUser { 
            get => _user; 
            set
            {
                _user = value;
                if (_user != null)
                LogManager.Configuration.Variables["user"] = _user.UserName;
            }
        }
    }
}
