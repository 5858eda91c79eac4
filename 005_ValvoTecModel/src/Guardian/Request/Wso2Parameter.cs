/*
 * Eight string properties with no logic. Nothing ties CodeVerifier to CodeChallange or checks
 * CodeChallengeMethod, so keeping them consistent is up to whoever fills the object.
 */
namespace ValvoTec.Model.Guardian.Request
{
    public class Wso2Parameter
    {
        public string State { get; set; }
        public string RedirectURI { get; set; }
        public string Code { get; set; }
        public string ClientId { get; set; }
        public string CodeVerifier { get; set; }
        public string RequestUri { get; set; }
        public string CodeChallange { get; set; }
        public string CodeChallengeMethod { get; set; }
    }
}
