/*
 * Six snake_case string fields for registering an account. Nothing here checks that password and
 * password_confirmation match.
 */
namespace ValvoTec.Model.Guardian.Request
{
    public class RegisterRequest
    {
        public string first_name { get; set; }
        public string family_name { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string password_confirmation { get; set; }
        public string preferred_language { get; set; }
    }
}
