using System;
using System.Collections.Generic;
using APICommon.Common;
using APICommon.InAppMessaging;
using SollavanAPI;

namespace APICommon
{
    /// <summary>
    /// Result of sending an application report or cart data.
    /// </summary>
    [Serializable]
    public class SendCrashReportResult
    {
        public bool Successful { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// One page of tracks from the server: Offset is where the page starts in TotalTracks.
    /// </summary>
    [Serializable]
    public class GetTracksResponse
    {
        public int TotalTracks { get; set; }
        public int Offset { get; set; }
        public List<DLL_Track> Tracks { get; set; }

        public GetTracksResponse()
        {
            Tracks = new List<DLL_Track>();
        }
    }

    /// <summary>
    /// Data that comes back in the Message of an application profile update: the profile as the
    /// server holds it and in-app messages to show.
    /// </summary>
    [Serializable]
    public class ProfileUpdatePiggybackResponse
    {
        public ApplicationProfile RemoteAppProfile { get; set; }
        public List<InAppMessage> InAppMessages { get; set; }

        public ProfileUpdatePiggybackResponse()
        {
            InAppMessages = new List<InAppMessage>();
        }
    }
}
