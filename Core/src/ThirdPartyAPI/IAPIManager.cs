/*
 * Contract for a client of a third-party music service: setting up authentication from an
 * authorisation result, reading the user's basic profile, searching tracks by artist and title,
 * and creating, filling and reading playlists. Ids from GetTrackId and GetPlaylistId are the kind
 * of input the playlist calls take.
 */
using APICommon.Common;
using APICommon.ThirdPartyAPI;
using APICommon.ThirdPartyAPI.Spotify;
using System.Collections.Generic;

namespace Core.ThirdPartyAPI
{
    interface IAPIManager
    {
        string EndpointRoot { get; }
        string DisplayName { get; }
        string Email { get; }
        string Id { get; }
        bool IsConnected { get; }
        AuthenticationResult SetupAuthentication(string authorisationRequestResult);
        void Disconnect();
        bool GetBasicUserData();
        List<DLL_Track> SearchTracks(string artist, string title);
        string GetTrackId(string artist, string title);
        List<DLL_Track> GetTracksFromIds(List<string> ids);

        string GetPlaylistId(string name);
        bool CreatePlaylist(PlaylistModel settings);
        bool AddTracksToPlaylist(string id, IEnumerable<string> trackIds);
        bool RemoveTracksFromPlaylist(string id, IEnumerable<string> trackIds);
        List<string> GetPlaylistTracks(string id);
    }
}
