/*
 * Has RegisterRequest's fields minus both passwords, plus a user_id, all as strings.
 */
namespace ValvoTec.Model.Guardian.Response
{
    public class RegisterResponse
    {
        public string user_id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string family_name { get; set; }
        public string preferred_language { get; set; }
    }
}
