/*
 * Builds an HTTP Basic credential value by joining the client id and secret with a colon and
 * Base64-encoding the result.
 */
namespace APICommon.ThirdPartyAPI
{
    public class CommonOAuthUtils
    {
        public static string EncodeBasicAuthenticationHeaderValue(string clientId, string clientSecret)
        {
            return GeneralHelper.Base64Encode(clientId + ":" + clientSecret);
        }
    }
}
