/*
 * Builds buy links for tracks from a store configuration and maps store key strings to
 * configuration objects. GetBuyLinks finds each track's source URL for the configuration's Key and
 * passes it through that configuration's DoUrlRewrites; TrackBuyLink is the resulting record.
 */
using System;
using System.Collections.Generic;
using APICommon.Common;
namespace APICommon.StoreConfigurations
{
    public static class StoreConfigurationFactory
    {
        /// <summary>
        /// Produces one link per track, in input order, with the fixed text "Buy"; RequestMethod
        /// and PostData are left null.
        /// </summary>
        public static List<TrackBuyLink> GetBuyLinks(StoreConfiguration config, bool preferredFormatIsLossless, List<DLL_Track> tracks)
        {
            List<TrackBuyLink> buyLinks = new List<TrackBuyLink>();
            foreach(DLL_Track track in tracks)
            {
                buyLinks.Add(new TrackBuyLink()
                {
                    Artist = track.Artist,
                    Title = track.Title,
                    Text = "Buy",
                    URL = config.DoUrlRewrites(GetStoreDataFromTrack(config.Key, track))
                });
            }
            return buyLinks;
        }
        /// <summary>
        /// Returns the URL of the last source whose name equals storeKey exactly (case-sensitive);
        /// with no match the result is an empty string, which DoUrlRewrites still receives.
        /// </summary>
        private static String GetStoreDataFromTrack(String storeKey, DLL_Track track)
        {
            String sourceURL = "";
            foreach(DLL_TrackSource source in track.Sources)
            {
                if(source.Source.Equals(storeKey))
                {
                    sourceURL = source.URL;
                }
            }
            return sourceURL;
        }
        /// <summary>
        /// Keys must match exactly, including case and the one key that contains spaces; an unknown
        /// or null key returns null, so callers must check the result before use.
        /// </summary>
        public static StoreConfiguration GetStoreConfiguration(string storeKey)
        {
            switch(storeKey)
            {
                case "AmazonMp3":
                    return new AmazonMp3();
                case "Bandcamp":
                    return new Bandcamp();
                case "Beatport":
                    return new Beatport();
                case "BeatportStems":
                    return new BeatportStems();
                case "Bleep":
                    return new Bleep();
                case "Boomkat":
                    return new Boomkat();
                case "DJTunes":
                    return new DJTunes();
                case "Dubseed":
                    return new Dubseed();
                case "iTunes":
                    return new iTunes();
                case "JunoDownload":
                    return new JunoDownload();
                case "JunoDownloadStems":
                    return new JunoDownloadStems();
                case "Soundcloud":
                    return new Soundcloud();
                case "Soundeo":
                    return new Soundeo();
                case "TrackItDown":
                    return new TrackItDown();
                case "Traxsource":
                    return new TraxSource();
                case "TraxsourceStems":
                    return new TraxSourceStems();
                case "What People Play":
                    return new WhatPeoplePlay();
                case "WhatPeoplePlayStems":
                    return new WhatPeoplePlayStems();
                default:
                    return null;
            }
        }
    }
    public class TrackBuyLink
    {
        public string Artist;
        public string Title;
        public string URL;
        public string Text;
        public string RequestMethod;
        public string PostData;
    }
}
