/*
 * Contract for managing a service's access and refresh tokens: state is initialised or cleared,
 * tokens are registered with an expiresIn lifetime, and the access token is renewed through
 * RefreshAccessToken.
 */
namespace Core.ThirdPartyAPI
{
    public interface IAuthManager
    {
        bool Authenticated { get; }
        bool HasAccessToken { get; }
        bool HasValidAccessToken { get; }
        bool HasRefreshToken { get; }

        string AccessToken { get; }
        string Base64EncodedBasicAuthHeader { get; }

        string AuthorisationURL { get; }
        string RedirectURL { get; }

        AuthorisationState AuthState { get; }
        void InitialiseState(AuthorisationState state);
        void Clear();
        void RegisterAccessTokens(string accessToken, string refreshToken, int expiresIn);
        bool RefreshAccessToken();
    }
}
