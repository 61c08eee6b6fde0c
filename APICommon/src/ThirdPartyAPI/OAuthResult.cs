/*
 * Carries an OAuth access token, a refresh token and an integer expiry value together.
 */
namespace APICommon.ThirdPartyAPI
{
    public class OAuthResult
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public int Expires { get; set; }
    }
}
