/*
 * Read-only view of a third-party login: user identity, avatar path, connection status.
 */
namespace Core.ThirdPartyAPI
{
    interface IThirdPartyAPILoginManager
    {
        string ApiName { get; }

        string Id { get; }
        string DisplayName { get; }
        string Email { get; }
        string AvatarPath { get; }
        bool IsConnected { get; }
  
    }
}
