/*
 * Holds one refresh_token string; its snake_case name is what serializers use as the field name.
 */
namespace ValvoTec.Model.Guardian.Request
{
    public class LogoutRequest
    {
        public string refresh_token { get; set; }
    }
}
