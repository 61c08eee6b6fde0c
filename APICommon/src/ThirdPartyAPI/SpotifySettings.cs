/*
 * Holds fixed OAuth settings as constants: the callback address, client credentials and
 * authorisation endpoint root; const values are compiled into the code that uses them.
 */
namespace APICommon.ThirdPartyAPI
{
    public class SpotifySettings
    {
        public const string RedirectUri = "https://www.musicapp.example/Umbraco/Surface/OAuth/GetSpotify";
        public const string ClientId = "***";
        public const string ClientSecret = "***";
        public const string AuthorisationEndpointRoot = "https://accounts.spotify.com";
    }
}
