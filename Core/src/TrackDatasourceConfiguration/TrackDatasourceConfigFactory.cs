/*
 * Builds the list of track datasources the program scrapes, each paired with a
 * TrackDatasourceConfig that describes URLs, genres, scrape paths, pricing and cart settings for
 * one store. Each default config is built in code by a CreateDefault...Config method and passed
 * through GetTrackDatasourceConfig. That method keeps the copy stored by the data access manager
 * unless the in-code default has a higher ConfigurationVersion, in which case the default
 * overwrites the stored copy. CreateDatasourceList then sends the local version numbers to
 * TrackDatasourceConfigManager, saves any newer configs it returns, and swaps matching list
 * entries in place. The static data access manager is shared by all of this, so Initialise must
 * run before either list method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using Core.DataAccess;

namespace Core.TrackDatasourceConfiguration
{ 
    /// <summary>
    /// Static and stateless apart from the logger and the data access manager. Everything the class
    /// returns is rebuilt on each call, so callers get fresh config objects every time.
    /// </summary>
    public static class TrackDatasourceConfigFactory
    {
        /// <summary>
        /// The logger is named after the declaring class, found through reflection on the current
        /// method. This works inside a static class where typeof(this) is not available.
        /// </summary>
        private readonly static log4net.ILog LogWriter = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only by Initialise. GetTrackDatasourceConfig and CreateDatasourceList dereference it
        /// with no null check, so calling either before Initialise throws NullReferenceException.
        /// </summary>
        private static IDataAccessManager _dataAccessManager;

        public static List<TrackDatasource> CreateDatasourceList(DLL_Settings appSettings, Version appVersion)
        {
            LogWriter.Debug("Creating datasource list");
            // Building the defaults also loads each stored config and saves any newer in-code
            // default. Because of that, the version numbers collected below already reflect the
            // higher of the stored and built-in versions.
            var retList = GetDefaultTrackDatasourceConfigs();
            // Describes this installation to the config manager. ConfigVersions maps a config Name
            // to its ConfigurationVersion and starts empty.
            var localInfo = new LocalTrackDatasourceConfigInfo
            {
                ApplicationInstanceID = appSettings.ApplicationInstanceId,
                ApplicationVersion = appVersion.ToString(),
                ConfigVersions = new SerializableDictionary<string, long>()
            };

            // Datasources built without a configuration, or whose config has a version of 0 or
            // less, are left out of ConfigVersions. The manager therefore receives no local
            // version for them.
            foreach(var datasource in retList)
            {
                // Configuration can be null because GetTrackDatasourceConfig returns null for
                // names it does not know. Some entries in the default list are also constructed
                // without a config.
                if (datasource.Configuration != null && datasource.Configuration.ConfigurationVersion > 0)
                {
                    localInfo.ConfigVersions.Add(datasource.Configuration.Name, datasource.Configuration.ConfigurationVersion);
                }
            }
            // The count logged is the number of versioned configs reported, which can be smaller
            // than the number of datasources in the list.
            LogWriter.Info($"Checking for updated configurations for [{localInfo.ConfigVersions.Count}] datasources");
            // The returned collection is iterated and its Count is read. Each item is expected to
            // carry a Name that can be compared with TrackDatasource.GetName.
            var newConfigs = TrackDatasourceConfigManager.GetNewTrackDatasourceConfigurations(localInfo);
            LogWriter.Debug($"Updating [{newConfigs.Count}] new configurations");
            // Each new config is persisted before it is applied to the in-memory list. The next
            // GetTrackDatasourceConfig call for that name then loads it, unless an in-code default
            // carries a higher version.
            foreach (var newConfig in newConfigs)
            {
                LogWriter.Debug($"Storing config [{newConfig.Name}]");
                // Saving happens even when no list entry matches the config's name. The stored
                // config still takes effect the next time that name is loaded.
                _dataAccessManager.SaveTrackDatasourceConfig(newConfig);
                LogWriter.Debug($"Config stored");
                // The list is walked by index rather than with foreach because entries are
                // replaced in place, which foreach over a List does not allow. There is no break,
                // so every entry whose name matches is replaced.
                for (int ix = 0; ix < retList.Count; ix++)
                {
                    var ln = retList[ix].GetName();
                    LogWriter.Debug($"Compare [{ln}] [{newConfig.Name}]");
                    // The comparison is an exact, case-sensitive string Equals on the datasource
                    // name.
                    if (ln.Equals(newConfig.Name))
                    {
                        LogWriter.Debug($"Updating [{ix}] of [{retList.Count}] [{ln}]");
                        retList[ix] = new TrackDatasourceBeatport(newConfig);
                        LogWriter.Debug("Updated");
                    }
                }
            }
            LogWriter.Debug("Done creating datasource list");
            // The returned list keeps the order of GetDefaultTrackDatasourceConfigs, with only
            // replaced slots changed.
            return retList;
        }

        /// <summary>
        /// Builds one datasource per supported store, in a fixed order. Every entry except the
        /// first and the iTunes entry calls GetTrackDatasourceConfig. Each such call may read from
        /// and write to the data access manager, so Initialise must have run.
        /// </summary>
        public static List<TrackDatasource> GetDefaultTrackDatasourceConfigs()
        {
            // The datasource class chosen per store decides how its config is interpreted: JSON,
            // plain HTML, HTML reached through album pages, or HTML from a JSON blob. Two names
            // can share one class, as the base and stems variants do.
            List<TrackDatasource> retList = new List<TrackDatasource>
            {
                new TrackDatasourceAmazon(),
                new TrackDatasourceHtmlFromAlbums(GetTrackDatasourceConfig("Bandcamp")),
                new TrackDatasourceJson(GetTrackDatasourceConfig("Beatport")),
                new TrackDatasourceJson(GetTrackDatasourceConfig("BeatportStems")),
                new TrackDatasourceHtmlFromJsonBlob(GetTrackDatasourceConfig("Bleep")),
                new TrackDatasourceHtmlFromJsonBlob(GetTrackDatasourceConfig("Boomkat")),
                new TrackDatasourceiTunes(),
                new TrackDatasourceJunoDownload(GetTrackDatasourceConfig("JunoDownload")),
                new TrackDatasourceJunoDownload(GetTrackDatasourceConfig("JunoDownloadStems")),
                new TrackDatasourceJson(GetTrackDatasourceConfig("Soundcloud")),
                new TrackDatasourceHtml(GetTrackDatasourceConfig("Soundeo")),
                new TrackDatasourceHtml(GetTrackDatasourceConfig("Traxsource")),
                new TrackDatasourceHtml(GetTrackDatasourceConfig("TraxsourceStems")),
                new TrackDatasourceWhatPeoplePlay(GetTrackDatasourceConfig("WhatPeoplePlay")),
                new TrackDatasourceWhatPeoplePlayStems(GetTrackDatasourceConfig("WhatPeoplePlayStems"))
            };
            return retList;
        }

        /// <summary>
        /// Stores the manager used to load and save configs. It must be called before any list is
        /// built. A later call replaces the manager for all subsequent loads and saves.
        /// </summary>
        public static void Initialise(IDataAccessManager dataAccessManager)
        {
			_dataAccessManager = dataAccessManager;
        }

        /// <summary>
        /// Returns the effective config for a store name. The stored copy wins unless the in-code
        /// default has a strictly higher ConfigurationVersion. For example, stored 6 against
        /// default 7 gives the default, which is saved. Stored 8 against default 7 keeps the stored
        /// copy, and equal versions also keep the stored copy.
        /// </summary>
        private static TrackDatasourceConfig GetTrackDatasourceConfig(string name)
        {
            TrackDatasourceConfig defaultConfig;
            // The switch runs first so an unknown name returns null before the data access manager
            // is touched.
            switch (name)
            {
                case "Bandcamp":
                    defaultConfig = CreateDefaultBandcampConfig();
                    break;
                case "Beatport":
                    defaultConfig = CreateDefaultBeatportConfig();
                    break;
                case "BeatportStems":
                    defaultConfig = CreateDefaultBeatportStemsConfig();
                    break;
                case "Bleep":
                    defaultConfig = CreateDefaultBleepConfig();
                    break;
                case "Boomkat":
                    defaultConfig = CreateDefaultBoomkatConfig();
                    break;
                case "Dubseed":
                    defaultConfig = CreateDefaultDubseedConfig();
                    break;
                case "JunoDownload":
                    defaultConfig = CreateDefaultJunoConfig();
                    break;
                case "JunoDownloadStems":
                    defaultConfig = CreateDefaultJunoStemsConfig();
                    break;
                case "Soundcloud":
                    defaultConfig = CreateDefaultSoundcloudConfig();
                    break;
                case "Soundeo":
                    defaultConfig = CreateDefaultSoundeoConfig();
                    break;
                case "Traxsource":
                    defaultConfig = CreateDefaultTraxsourceConfig();
                    break;
                case "TraxsourceStems":
                    defaultConfig = CreateDefaultTraxsourceStemsConfig();
                    break;
                case "WhatPeoplePlay":
                    defaultConfig = CreateDefaultWhatPeoplePlayConfig();
                    break;
                case "WhatPeoplePlayStems":
                    defaultConfig = CreateDefaultWhatPeoplePlayStemsConfig();
                    break;
                // Unknown names yield null rather than throwing. CreateDatasourceList's null check
                // on Configuration tolerates this.
                default:
                    return null;
            }
            // The load is keyed by the name argument passed in, not by the Name property set
            // inside the default config.
            TrackDatasourceConfig retConfig = _dataAccessManager.LoadTrackDatasourceConfig(name);
            // A missing stored config (null) and an older stored version are handled the same way.
            // In both cases the default is adopted and written back.
            if (retConfig == null || defaultConfig.ConfigurationVersion > retConfig.ConfigurationVersion)
            {
                retConfig = defaultConfig;
                _dataAccessManager.SaveTrackDatasourceConfig(retConfig);
            }
            return retConfig;
        }

        /// <summary>
        /// A text item of type RawSource with no path. The configs below pair it with
        /// PostProcessing steps that cut data out of the whole response or fetch it from a URL.
        /// </summary>
        private static TrackDataItemConfig CreateRawSourceScrapeItem()
        {
            return new TrackDataItemConfig
            {
                DataType = "text",
                Type = "RawSource"
            };
        }

        /// <summary>
        /// A text item of type DoNothing. It is used as the DelayedScrape of a preview URL, where
        /// all the work is in the item's PostProcessing list.
        /// </summary>
        private static TrackDataItemConfig CreateDoNothingScrapeItem()
        {
            return new TrackDataItemConfig
            {
                DataType = "text",
                Type = "DoNothing"
            };
        }

        /// <summary>
        /// An html item of type Node whose ElementPath holds an XPath. Paths starting "." are
        /// relative to the current track or album node, and paths starting "//" search the whole
        /// document.
        /// </summary>
        private static TrackDataItemConfig CreateHtmlNodeScrapeItem(string xpath)
        {
            return new TrackDataItemConfig
            {
                DataType = "html",
                ElementPath = xpath,                
                Type = "Node"
            };
        }

        /// <summary>
        /// A json item of type RootNode. ElementPath names a property read directly from the
        /// current JSON object, for example "name" or "id".
        /// </summary>
        private static TrackDataItemConfig CreateJsonRootNodeScrapeItem(string nodeName)
        {
            return new TrackDataItemConfig
            {
                DataType = "json",
                ElementPath = nodeName,
                Type = "RootNode"
            };
        }

        /// <summary>
        /// A json item of type RootNodeArray. ElementPath names the array and AttributeName the
        /// property read from each element. The array name can be a comma list, as in
        /// "genres,sub_genres".
        /// </summary>
        private static TrackDataItemConfig CreateJsonRootNodeArrayScrapeItem(string arrayName, string dataItem)
        {
            return new TrackDataItemConfig
            {
                DataType = "json",
                ElementPath = arrayName,
                AttributeName = dataItem,
                Type = "RootNodeArray"
            };
        }

        /// <summary>
        /// A json item of type Path. ElementPath is a dotted path into nested objects, for example
        /// "label.name" or "images.large.url".
        /// </summary>
        private static TrackDataItemConfig CreateJsonPathScrapeItem(string path)
        {
            return new TrackDataItemConfig
            {
                DataType = "json",
                ElementPath = path,
                Type = "Path"
            };
        }

        /// <summary>
        /// A json item of type MultiPath. ElementPath is stored exactly as given and holds several
        /// paths in one string.
        /// </summary>
        private static TrackDataItemConfig CreateJsonMultiPathScrapeItem(string paths)
        {
            return new TrackDataItemConfig
            {
                DataType = "json",
                ElementPath = paths,
                Type = "MultiPath"
            };
        }

        /// <summary>
        /// An html item of type Attribute. It reads the named attribute of the node at the XPath.
        /// The attribute name can also list alternatives separated by "|", as in "data-src|src".
        /// </summary>
        private static TrackDataItemConfig CreateHtmlAttributeScrapeItem(string xpath, string attributeName)
        {
            return new TrackDataItemConfig
            {
                DataType = "html",
                ElementPath = xpath,
                AttributeName = attributeName,
                Type = "Attribute"
            };
        }

        /// <summary>
        /// An item of type CurrentURL with no DataType or path. The value comes from the page being
        /// scraped rather than from its content.
        /// </summary>
        private static TrackDataItemConfig CreateCurrentUrlScrapeItem()
        {
            return new TrackDataItemConfig
            {
                Type = "CurrentURL"
            };
        }

        /// <summary>
        /// An item of type PerRequestURL with no DataType or path. The configs strip query
        /// parameters from it with remove-parameters-from-url.
        /// </summary>
        private static TrackDataItemConfig CreatePerRequestUrlScrapeItem()
        {
            return new TrackDataItemConfig
            {
                Type = "PerRequestURL"
            };

        }

        /// <summary>
        /// An item of type OtherValue. AttributeName holds the name of another value already
        /// produced for the track, such as "CatNumber" or "MoreInfo", and later PostProcessing
        /// builds on that value.
        /// </summary>
        private static TrackDataItemConfig CreateOtherValueItem(string valueName)
        {
            return new TrackDataItemConfig
            {
                AttributeName = valueName,
                Type = "OtherValue"
            };
        }

        /// <summary>
        /// An item of type FixedValue. The literal is kept in AttributeName. It can be a plain
        /// value such as "Direct from artist" or "0.50", or a directive string such as
        /// "currentpage:parameter=page".
        /// </summary>
        private static TrackDataItemConfig CreateFixedValueItem(string value)
        {
            return new TrackDataItemConfig
            {
                AttributeName = value,
                Type = "FixedValue"
            };
        }

        /// <summary>
        /// Builds the album-based config. Listing pages come from a JSON POST per genre tag, track
        /// data from each album page's HTML, and search results from HTML that can contain albums
        /// or single tracks. Single tracks are handled by DrillDownScrapeConfig.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultBandcampConfig()
        {
            // AvailableGenres maps a display name to the tag slug substituted for __GenreString__
            // in the POST body. Slugs can repeat across keys, as the two "Instrumental Hip Hop"
            // spellings do.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 7,
                CodeVersionRequired = "1.27.4.0",
                AvailableGenres = new SerializableDictionary<string, string>()
            { 
                { "Acoustic", "acoustic" },
                { "Alternative Hip Hop", "alternative-hip-hop" },
                { "Alternative Rock", "alternative-rock" },
                { "Avantgarde", "avantgarde" },
                { "Black Metal", "black-metal" },
                { "Boombap", "boombap" },
                { "Free Jazz", "free-jazz" },
                { "Hip Hop/Rap", "hip-hop-rap" },
                { "Indie", "indie" },
                { "Instrumental Hip Hop", "instrumental-hip-hop" },
                { "Neo Soul", "neo-soul" },
                { "Post-Rock", "post-rock" },
                { "Punk", "punk" },
                { "R&B", "r-b" },
                { "Rock", "rock" },
                { "Shoegaze", "shoegaze" },
                { "Underground Rap", "underground-rap" },
                { "World Music", "world-music" },
                { "House", "house" },
                { "Deep House", "deep-house" },
                { "Disco", "disco" },
                { "Tech House", "tech-house" },
                { "Nu Disco", "nu-disco" },
                { "Progressive House", "progressive-house" },
                { "Trap", "trap" },
                { "Minimal", "minimal" },
                { "Electronica", "electronica" },
                { "Chillout", "chillout" },
                { "Ambient Electronic", "ambient-electronic" },
                { "Ambient", "ambient"},
                { "Japan", "japan" },
                { "Experimental Electronic", "experimental-electronic" },
			    { "Berlin", "berlin" },
                { "Soundtrack", "soundtrack"},
                { "Experimental", "experimental"},
                { "Industrial", "industrial"},
                { "Downtempo", "downtempo"},
                { "Lounge", "lounge"},
                { "Trip Hop", "trip-hop"},
                { "Chill", "chill"},
                { "Techno", "techno" },
			    { "Acid", "acid"},
			    { "Dub Techno", "dub-techno" },
                { "Dark", "dark"},
			    { "Electro", "electro" },
			    { "EBM", "ebm" },
			    { "Synthpop", "synthpop"},
			    { "Synth", "synth" },
                { "Paris", "paris"},
			    { "France", "france" },
                { "Dubstep", "dubstep"},
			    { "Glitch Hop", "glitch-hop" },
			    { "Bass Music", "bass-music" },
			    { "Grime", "grime"},
			    { "Drum and Bass", "drum-and-bass" },
			    { "Bass", "bass"},
			    { "Jungle", "jungle" },
                { "Beats", "beats"},
			    { "Beat Tape", "beat-tape" },
			    { "Instrumental Hip-Hop", "instrumental-hip-hop" },
			    { "Hip-Hop", "hip-hop" },
			    { "Lofi", "lofi"},
			    { "Rap", "rap" },
			    { "Underground", "underground" },
                { "Dance","dance" },
			    { "Funk", "funk" },
			    { "Pop", "pop"},
			    { "London", "London"},
			    { "IDM", "idm"},
			    { "Braindance", "braindance" },
			    { "Drum & Bass","drum-bass" },
			    { "Neurofunk", "neurofunk" },
			    { "Techstep", "techstep" },
			    { "Breaks", "breaks" },
			    { "Trance", "trance" },
			    { "Goa Trance", "goa-trance" },
			    { "Psytrance", "psytrance" },
			    { "Progressive Trance", "progressive-trance" },
			    { "Psychedelic Trance", "psychedelic-trance" },
			    { "Psychedelic", "psychedelic"},
			    { "San Francisco", "san-francisco" },
			    { "Glitch", "glitch"},
			    { "Breakcore", "breakcore" },
			    { "Noise", "noise" },
			    { "Drone", "drone" },
			    { "Chiptune", "chiptune" },
			    { "Chillwave", "chillwave" },
			    { "Dreamwave", "dreamwave" },
			    { "Future Funk", "future-funk" },
			    { "Dream Pop", "dream-pop" },
			    { "Dub", "dub" },
			    { "Dancehall", "dancehall" },
			    { "Reggae", "reggae" },
			    { "Roots", "roots" },
			    { "Ska", "ska" },
			    { "EDM", "edm"},
			    { "Instrumental", "instrumental" },
			    { "Piano", "piano" },
			    { "Guitar", "guitar" },
			    { "Jazz", "jazz" },
			    { "Witch house", "witch-house" },
			    { "Dark Ambient", "dark-ambient" },
			    { "Garage", "garage" },
			    { "Juke", "juke" },
			    { "Footwork", "footwork" },
			    { "Vaporwave", "vaporwave" },
				{ "Synthwave", "synthwave" },
			},
                Name = "Bandcamp",
                Label = "Bandcamp",
                Description = "Tracks from Bandcamp",
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//table[@id='track_table']/tr[@itemprop='tracks']",
                    NextPageUrl = null
                },
                DrillDownScrapeConfig = new TrackDataHtmlScrapeConfig(),
                DrillDownMatchSource = CreateHtmlAttributeScrapeItem(".", "class"),
                DrillDownMatchValue = "searchresult track",
                AlbumScrapeConfig = new TrackDataAlbumScrapeConfig(),
                BaseDatasourceURLs = new List<string> { "https://bandcamp.com/api/hub/1/dig_deeper" },
                BaseDatasourceFetchRequests = new List<TrackFetchRequest>
                {
                    new TrackFetchRequest
                    {
                        // The POST body carries the genre token and starts at page 1.
                        // RootAlbumsNextPageUrl below refers back to this body's "page" field
                        // through its currentrequest:rawbodyAsJson=page value.
                        URL = "https://bandcamp.com/api/hub/1/dig_deeper",
                        Method = "POST",
                        RawBody = "{\"tag\":\"__GenreString__\",\"page\":1,\"sort\":\"date\"}"
                    }
                },
                BaseSearchURL = "https://bandcamp.com/search?q=__LOOSETERM__",
                IgnoreGenreWhenSearching = false,
                FallbackGenre = "Electronic",
                ValidateGenres = true,
                MaxPreviewSeconds = 120,
                StopWhenReleaseDateInFuture = true,
                BaseDatasourceDomain = "https://bandcamp.com",
                PreviewDomain = "bandcamp.com",
                IsAlbumBased = true,
                ContinueWhenNoRawTracksFound = true,
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = "yyyyMMdd",
                TaxRate = 0,
                LosslessWeighting = 0.75,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "320 MP3",
                LosslessFormatKey = "WAV",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "USD",
                RelaxPreviewMediaRestrictions = true,
                CanUseShoppingCart = true
            };

            // Albums are read from the "items" array of the JSON listing response.
            retConfig.AlbumScrapeConfig.RootAlbumsArrayPath = CreateJsonRootNodeScrapeItem("items");
            // A FixedValue directive instead of a scraped link. The next page is derived from the
            // current request's JSON body, matching the RawBody above.
            retConfig.AlbumScrapeConfig.RootAlbumsNextPageUrl = CreateFixedValueItem("currentrequest:rawbodyAsJson=page");
            // Each album's page address comes from its "tralbum_url" property. The get-from-url
            // step replaces that address with the raw response of fetching it, so the track scrape
            // below runs on the album page.
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl = CreateJsonRootNodeScrapeItem("tralbum_url");
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl.PostProcessing = new List<PostProcess> { new PostProcess("get-from-url", "raw-response", "") };

            // Search results are HTML list items. The XPath accepts both album and track results,
            // and track results are the ones DrillDownMatchValue recognises.
            retConfig.AlbumScrapeConfig.SearchRootAlbumsArrayPath = CreateHtmlNodeScrapeItem("//ul[@class='result-items']/li[@class='searchresult album' or @class='searchresult track']");
            retConfig.AlbumScrapeConfig.SearchRootAlbumsNextPageUrl = CreateHtmlAttributeScrapeItem("//div[@class='pager']/a[contains(text(),'next')]", "href");
            // The search next link is an href relative to the results page, so it is completed
            // against the current page address.
            retConfig.AlbumScrapeConfig.SearchRootAlbumsNextPageUrl.CompleteAsCurrentPageUrl = true;
            // Search results follow the same fetch-and-scrape route as listings. Each result's
            // link is fetched raw before the track fields are read.
            retConfig.AlbumScrapeConfig.SearchAlbumBasedTrackInfoUrl = CreateHtmlAttributeScrapeItem(".//div[@class='itemurl']/a", "href");
            retConfig.AlbumScrapeConfig.SearchAlbumBasedTrackInfoUrl.PostProcessing = new List<PostProcess> { new PostProcess("get-from-url", "raw-response", "") };

            // The by-artist link is read as the various-artists marker. The Title and Artist
            // chains below start with if-various-artists so they can act on it.
            retConfig.HtmlScrapeConfig.VariousArtistsIdentifier = CreateHtmlNodeScrapeItem("//span[@itemprop='byArtist']/a");
            // The release title sits outside each track row, so UseFullDocumentSource reads it
            // from the whole album page instead of the current row.
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlNodeScrapeItem("//h2[@class='trackTitle' and @itemprop='name']");
            retConfig.HtmlScrapeConfig.FromReleaseTitle.UseFullDocumentSource = true;
            // Track rows hold "Artist - Title" text. After if-various-artists, takeafter " - "
            // keeps the part after the first separator, so "A - B" gives "B".
            retConfig.HtmlScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//div[@class='title']//span[@itemprop='name']");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Title.PostProcessing = new List<PostProcess> { 
                new PostProcess("if-various-artists", "", ""),
                new PostProcess("takeafter", " - ", "")
            };
            // The relative track link is completed with CompleteAsPerRequestUrl, using the address
            // of the album page request.
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateHtmlAttributeScrapeItem(".//div[@class='title']/a", "href");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.CompleteAsPerRequestUrl = true;
            // The artist comes from the album's by-artist link. For various-artists albums the
            // chain re-reads the row title through scrape-html and keeps the part before " - ", so
            // "A - B" gives "A".
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlNodeScrapeItem("//span[@itemprop='byArtist']/a");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Artist.PostProcessing = new List<PostProcess> { 
                new PostProcess("if-various-artists", "", ""),
                new PostProcess("scrape-html", "context", "", CreateHtmlNodeScrapeItem(".//div[@class='title']//span[@itemprop='name']")),
                new PostProcess("takebefore", " - ", "")
            };
            // No label is scraped. Every track gets this fixed text.
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateFixedValueItem("Direct from artist");
            // The publish date is the content attribute of a meta tag, parsed with DateFormat
            // "yyyyMMdd" set above.
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateHtmlAttributeScrapeItem("//meta[@itemprop='datePublished']", "content");
            retConfig.HtmlScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem("//a[@class='popupImage']", "href");
            // Node "/" selects the document root, so the chain starts from the full page source.
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlNodeScrapeItem("/");
            // Turns an embedded script fragment into JSON. takeafter and takebefore with "include"
            // keep their markers, so "trackinfo: [..]," survives. The two replaces then give
            // {"trackinfo": [..]}, and parse-json picks track_id from the element at the
            // zero-based track number.
            retConfig.HtmlScrapeConfig.CatalogueNumber.PostProcessing = new List<PostProcess>
            {
                new PostProcess("takeafter", "trackinfo:", "include"),
                new PostProcess("takebefore", "],", "include"),
                new PostProcess("replace", "trackinfo:", "{\"trackinfo\":"),
                new PostProcess("replace", "],", "]}"),
                new PostProcess("parse-json", "trackinfo[__ZEROBASEDTRACKNUMBER__].track_id", "")
            };
            // The preview starts as the completed track page address. The real media address is
            // resolved later by DelayedScrape.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateHtmlAttributeScrapeItem(".//div[@class='title']/a", "href");
            retConfig.HtmlScrapeConfig.PreviewUrl.CompleteAsPerRequestUrl = true;
            // TimeSensitivePreviews is set beside the DelayedScrape below, which fetches the media
            // address at the point of use rather than during the listing scrape.
            retConfig.TimeSensitivePreviews = true;
            // A DoNothing item is used because the preview value is only a URL to fetch. All
            // extraction is in the post-processing steps.
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape = CreateDoNothingScrapeItem();
            // Fetches the track page, takes the text between "mp3-128":" and the next quote, and
            // unescapes JSON slashes. For example a\/b becomes a/b.
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "raw-response", ""),
                new PostProcess("takeafter","\"mp3-128\":\"", ""),
                new PostProcess("takebefore","\"", ""),
                new PostProcess("replace", "\\/", "/")
            };
            // The first span of the buy block holds the album price as text, with entities decoded
            // before any arithmetic.
            retConfig.HtmlScrapeConfig.Price = CreateHtmlNodeScrapeItem("//li[@class='buyItem']/h4/span[1]");
            // The FallbackValue "$1" is set on this item for when the buy block yields no price.
            retConfig.HtmlScrapeConfig.Price.FallbackValue = "$1";
            retConfig.HtmlScrapeConfig.Price.DecodeHtmlEntities = true;
            // The album price is divided by the batch track count token, so "$10" over 10 tracks
            // gives $1 per track.
            retConfig.HtmlScrapeConfig.Price.PostProcessing = new List<PostProcess> { new PostProcess("math", "currency-divide", "__BATCHTRACKCOUNT__") };
            // Tag links are read as multiple genre values. ValidateGenres on the config applies to
            // them.
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem("//div[contains(@class,'tralbum-tags')]/a");
            retConfig.HtmlScrapeConfig.Genres.MultiValue = true;

            // The drill-down config handles single-track search results, where the page is a track
            // page rather than an album. Its selectors target h2 trackTitle instead of track rows.
            retConfig.DrillDownScrapeConfig.VariousArtistsIdentifier = CreateHtmlNodeScrapeItem("//span[@itemprop='byArtist']/a");
            retConfig.DrillDownScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//h2[@class='trackTitle']");
            retConfig.DrillDownScrapeConfig.Title.DecodeHtmlEntities = true;
            retConfig.DrillDownScrapeConfig.Title.PostProcessing = new List<PostProcess> {
                new PostProcess("if-various-artists", "", ""),
                new PostProcess("takeafter", " - ", "")
            };
            // On a track page the page address itself is the track's link, with query parameters
            // removed.
            retConfig.DrillDownScrapeConfig.MoreInfoUrl = CreatePerRequestUrlScrapeItem();
            retConfig.DrillDownScrapeConfig.MoreInfoUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("remove-parameters-from-url", "", "")
            };
            // Mirrors the album Artist chain but reads the title from h2 trackTitle. That title
            // also carries "Artist - Title" text for various-artists releases.
            retConfig.DrillDownScrapeConfig.Artist = CreateHtmlNodeScrapeItem("//span[@itemprop='byArtist']/a");
            retConfig.DrillDownScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.DrillDownScrapeConfig.Artist.PostProcessing = new List<PostProcess> { 
                new PostProcess("if-various-artists", "", ""),
                new PostProcess("scrape-html", "", "", CreateHtmlNodeScrapeItem(".//h2[@class='trackTitle']")),
                new PostProcess("takebefore", " - ", "")
            };
            retConfig.DrillDownScrapeConfig.PublishingLabel = CreateFixedValueItem("Direct from artist");
            retConfig.DrillDownScrapeConfig.ReleaseDate = CreateHtmlAttributeScrapeItem("//meta[@itemprop='datePublished']", "content");
            retConfig.DrillDownScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem("//a[@class='popupImage']", "href");
            // Uses the same trackinfo extraction as the album config. It reads the JSON element at
            // the track's zero-based number.
            retConfig.DrillDownScrapeConfig.CatalogueNumber = CreateHtmlNodeScrapeItem("/");
            retConfig.DrillDownScrapeConfig.CatalogueNumber.PostProcessing = new List<PostProcess>
            {
                new PostProcess("takeafter", "trackinfo:", "include"),
                new PostProcess("takebefore", "],", "include"),
                new PostProcess("replace", "trackinfo:", "{\"trackinfo\":"),
                new PostProcess("replace", "],", "]}"),
                new PostProcess("parse-json", "trackinfo[__ZEROBASEDTRACKNUMBER__].track_id", "")
            };
            // The preview is the page address without query parameters. Unlike the album config,
            // no DelayedScrape is attached here.
            retConfig.DrillDownScrapeConfig.PreviewUrl = CreatePerRequestUrlScrapeItem();
            retConfig.DrillDownScrapeConfig.PreviewUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("remove-parameters-from-url", "", "")
            };
            // The same price source, fallback and per-track division as the album config.
            retConfig.DrillDownScrapeConfig.Price = CreateHtmlNodeScrapeItem("//li[@class='buyItem']/h4/span[1]");
            retConfig.DrillDownScrapeConfig.Price.FallbackValue = "$1";
            retConfig.DrillDownScrapeConfig.Price.DecodeHtmlEntities = true;
            retConfig.DrillDownScrapeConfig.Price.PostProcessing = new List<PostProcess> { new PostProcess("math", "currency-divide", "__BATCHTRACKCOUNT__") };
            // Unlike the album config, Genres here is not marked MultiValue.
            retConfig.DrillDownScrapeConfig.Genres = CreateHtmlNodeScrapeItem("//div[contains(@class,'tralbum-tags')]/a");
            return retConfig;
        }

        /// <summary>
        /// Builds the JSON-based config. Track data is cut from a JavaScript object embedded in
        /// each listing page, paged through a "page" query parameter, with cart actions posted to a
        /// JSON API.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultBeatportConfig()
        {
            // Genre values are either "slug/id" or "slug/id|subgenre=N". The halves line up with
            // the __SplitGenreValue1__ and __SplitGenreValue2__ tokens in the URL templates. For
            // example "big-room/79|subgenre=160" fills the path with big-room/79 and the query
            // with subgenre=160.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 17,
                CodeVersionRequired = "1.22.4.0",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Afro House", "afro-house/89" },
                    { "Bass House", "bass-house/91" },
                    { "Big Room", "big-room/79" },
                    { "Big Room > Electro", "big-room/79|subgenre=160" },
                    { "Big Room > Melbourne Bounce", "big-room/79|subgenre=161" },
                    { "Big Room > Moombahton", "big-room/79|subgenre=162" },
                    { "Big Room > Progressive", "big-room/79|subgenre=163" },
                    { "Breaks", "breaks/9" },
                    { "DJ Tools", "dj-tools/16" },
                    { "DJ Tools > Loops", "dj-tools/16|subgenre=45" },
                    { "DJ Tools > Acapellas", "dj-tools/16|subgenre=46" },
                    { "DJ Tools > Battle Tools", "dj-tools/16|subgenre=108" },
                    { "Dance", "dance/39" },
                    { "Dance > Pop", "dance/39|subgenre=148" },
                    { "Dance > Tropical House", "dance/39|subgenre=150" },
                    { "Deep House", "deep-house/12" },
                    { "Drum & Bass", "drum-and-bass/1" },
                    { "Drum & Bass > Liquid", "drum-and-bass/1|subgenre=5" },
                    { "Drum & Bass > Jump Up", "drum-and-bass/1|subgenre=6" },
                    { "Drum & Bass > Jungle", "drum-and-bass/1|subgenre=66" },
                    { "Drum & Bass > Deep", "drum-and-bass/1|subgenre=174" },
                    { "Drum & Bass > Halftime", "drum-and-bass/1|subgenre=191" },
                    { "Dubstep", "dubstep/18" },
                    { "Dubstep > Bass", "dubstep/18|subgenre=133" },
                    { "Electro House", "electro-house/17" },
                    { "Electro House > Complextro", "electro-house/17|subgenre=113" },
                    { "Electronica / Downtempo", "electronica-downtempo/3" },
                    { "Electronica / Downtempo > Downtempo", "electronica-downtempo/3|subgenre=166" },
                    { "Electronica / Downtempo > Ambient", "electronica-downtempo/3|subgenre=116" },
                    { "Electronica / Downtempo > Bass", "electronica-downtempo/3|subgenre=185" },
                    { "Funk / Soul / Disco", "funk-soul-disco/40" },
                    { "Funky / Groove / Jackin' House", "funky-groove-jackin-house/81" },
                    { "Future House", "future-house/65" },
                    { "Future House > G-House", "future-house/65|subgenre=165" },
                    { "Future House > Bass House", "future-house/65|subgenre=164" },
                    { "Garage / Bassline / Grime", "garage-bassline-grime/86" },
                    { "Garage / Bassline / Grime > Bassline", "garage-bassline-grime/86|subgenre=199" },
                    { "Garage / Bassline / Grime > Grime", "garage-bassline-grime/86|subgenre=200" },
                    { "Garage / Bassline / Grime > Garage", "garage-bassline-grime/86|subgenre=198" },
                    { "Glitch Hop", "glitch-hop/49"},
                    { "Hard Dance", "hard-dance/8" },
                    { "Hard Dance > Hardstyle", "hard-dance/8|subgenre=100" },
                    { "Hard Dance > Hard House", "hard-dance/8|subgenre=120" },
                    { "Hard Dance > Hard Trance", "hard-dance/8|subgenre=121" },
                    { "Hardcore / Hard Techno", "hardcore-hard-techno/2" },
                    { "Hip-Hop / R&B", "hip-hop-r-and-b/38" },
                    { "House", "house/5" },
                    { "House > Acid", "house/5|subgenre=143" },
                    { "House > Soulful", "house/5|subgenre=177" },
                    { "Indie Dance / Nu Disco", "indie-dance-nu-disco/37" },
                    { "Leftfield Bass", "leftfield-bass/85" },
                    { "Leftfield Bass > Deep Dubstep", "leftfield-bass/85|subgenre=195" },
                    { "Leftfield Bass > Juke/Footwork", "leftfield-bass/85|subgenre=196" },
                    { "Leftfield Bass > Global Bass", "leftfield-bass/85|subgenre=197" },
                    { "Leftfield House & Techno", "leftfield-house-and-techno/80" },
                    { "Melodic House & Techno", "melodic-house-and-techno/90" },
                    { "Minimal / Deep Tech", "minimal-deep-tech/14" },
                    { "Minimal / Deep Tech > Deep Tech", "minimal-deep-tech/14|subgenre=188" },
                    { "Minimal / Deep Tech > Bounce", "minimal-deep-tech/14|subgenre=167" },
                    { "Progressive House", "progressive-house/15" },
                    { "Psy-Trance", "psy-trance/13" },
                    { "Psy-Trance > Full-On", "psy-trance/13|subgenre=168" },
                    { "Psy-Trance > Progressive", "psy-trance/13|subgenre=169" },
                    { "Reggae / Dancehall / Dub", "reggae-dancehall-dub/41" },
                    { "Reggae / Dancehall / Dub > Reggae", "reggae-dancehall-dub/41|subgenre=172" },
                    { "Reggae / Dancehall / Dub > Dancehall", "reggae-dancehall-dub/41|subgenre=170" },
                    { "Reggae / Dancehall / Dub > Dub", "reggae-dancehall-dub/41|subgenre=171" },
                    { "Tech House", "tech-house/11" },
                    { "Techno", "techno/6" },
                    { "Techno > Detroit", "techno/6|subgenre=25" },
                    { "Techno > Dub", "techno/6|subgenre=68" },
                    { "Techno > Electro", "techno/6|subgenre=126" },
                    { "Techno > Industrial", "techno/6|subgenre=127" },
                    { "Trance", "trance/7" },
                    { "Trance > Progressive", "trance/7|subgenre=27" },
                    { "Trance > Tech", "trance/7|subgenre=29" },
                    { "Trance > Uplifting", "trance/7|subgenre=128" },
                    { "Trance > Vocal", "trance/7|subgenre=129" },
                    { "Trap / Future Bass", "trap-future-bass/87" },
                    { "Trap / Future Bass > Trap", "trap-future-bass/87|subgenre=201" },
                    { "Trap / Future Bass > Future Bass", "trap-future-bass/87|subgenre=202" },
                    { "Trap / Future Bass > Twerk", "trap-future-bass/87|subgenre=203" }
                },
                Name = "Beatport",
                Label = "Beatport",
                Description = "Tracks from Beatport",
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = null,
                    RootTracksPath = CreateJsonRootNodeScrapeItem("tracks"),
                    NextPageUrl = CreateFixedValueItem("currentpage:parameter=page")
                },
                BaseDatasourceURLs = new List<string> { "http://www.beatport.com/genre/__SplitGenreValue1__/tracks?__SplitGenreValue2__&sort=release-desc&per-page=150" },
                BaseChartURLs = new List<string> { "https://www.beatport.com/genre/__SplitGenreValue1__/top-100" },
                BaseSearchURL = "https://www.beatport.com/search/tracks?q=__LOOSETERM__&sort=release-desc&per-page=150",
                IgnoreGenreWhenSearching = false,
                BaseDatasourceDomain = "http://www.beatport.com",
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = "yyyy-MM-dd",
                TaxRate = 20,                
                CurrencyCodesForTaxRate = new List<string> { "GBP", "EUR" },
                LosslessWeighting = 0.75,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "320 MP3",
                LosslessFormatKey = "WAV",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Dynamic,
                CartRequiresLogin = true,
                CartIsMultiItemCapable = true,
                CartLoginURL = "http://www.beatport.com/cart",
                ViewCartURL = "https://www.beatport.com/cart",
                AddToCartURL = "https://www.beatport.com/api/cart",
                AddToCartIsPost = true,
                SupressStampingViewCartURL = true,
                CartPostContentType = "application/json; charset=UTF-8",
                AddToCartCustomHeaders = new List<string>
                {
                    "X-Requested-With: XMLHttpRequest",
                    "Accept-Language: en-US,en;q=0.5",
                    "Accept-Encoding: gzip, deflate, br",
                    "Pragma: no-cache",
                    "Cache-Control: no-cache"
                },
                AddToCartReferer = "https://www.beatport.com/api/cart",
                AddToCartClientAccepts = "application/json, text/javascript, */*; q=0.01",
                AddToCartInBrowser = false,
                CartLoggedInString = "!NOT!Log in / Sign up",
                StopWhenOlderTrackFound = true,
                MaxSearchPagesToFetch = 50,
                CanGetCharts = true,
                ChartTitle = "Beatport Top 100",
    			PreviewDomain = "geo-samples.beatport.com",
            };

            // The listing HTML embeds its data as script text. This raw item isolates it: text
            // after "window.Playables = " up to "};", then "}" is added back. So "window.Playables
            // = {..};" becomes "{..}".
            var embeddedSource = CreateRawSourceScrapeItem();
            embeddedSource.PostProcessing = new List<PostProcess>
            {
                new PostProcess("takeafter", "window.Playables = ", ""),
                new PostProcess("takebefore", "};", ""),
                new PostProcess("add-suffix", "}", "")
            };
            // EmbeddedSourceData feeds the JSON paths below. RootTracksPath "tracks" then selects
            // the track array inside that object.
            retConfig.HtmlScrapeConfig.EmbeddedSourceData = embeddedSource;

            // Title, mix and other root items are read from each element of the "tracks" array.
            retConfig.HtmlScrapeConfig.Title = CreateJsonRootNodeScrapeItem("name");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateJsonPathScrapeItem("release.name");
            retConfig.HtmlScrapeConfig.MixName = CreateJsonRootNodeScrapeItem("mix");
            retConfig.HtmlScrapeConfig.MixName.DecodeHtmlEntities = true;
            // The track page address is assembled from the slug. add-string "/" and the CatNumber
            // value are appended before the prefix is added, so slug "x" with id 42 gives the
            // prefix followed by "x/42".
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateJsonRootNodeScrapeItem("slug");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.PostProcessing = new List<PostProcess> { 
                new PostProcess("add-string", "/", ""),
                new PostProcess("add-from-othervalue", "CatNumber", ""),
                new PostProcess("add-prefix", "https://www.beatport.com/track/", "") };
            // Artist names come from each element of "artists", joined with ",".
            retConfig.HtmlScrapeConfig.Artist = CreateJsonRootNodeArrayScrapeItem("artists", "name");
            retConfig.HtmlScrapeConfig.Artist.MultiValueSeparator = ",";
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            // Remixers follow the same array-and-join pattern as Artist.
            retConfig.HtmlScrapeConfig.Remixer = CreateJsonRootNodeArrayScrapeItem("remixers", "name");
            retConfig.HtmlScrapeConfig.Remixer.MultiValueSeparator = ",";
            retConfig.HtmlScrapeConfig.Remixer.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateJsonPathScrapeItem("label.name");
            // Genres read "name" from both the genres and sub_genres arrays. MultiValueInput marks
            // the comma-listed input and MultiValue the result, with "," as the separator.
            retConfig.HtmlScrapeConfig.Genres = CreateJsonRootNodeArrayScrapeItem("genres,sub_genres", "name");
            retConfig.HtmlScrapeConfig.Genres.MultiValue = true;
            retConfig.HtmlScrapeConfig.Genres.MultiValueInput = true;
            retConfig.HtmlScrapeConfig.Genres.MultiValueSeparator = ",";
            // Release date comes from the nested published date and is parsed with "yyyy-MM-dd".
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateJsonPathScrapeItem("date.published");
            // The track id is the catalogue number. MoreInfoUrl reuses it through
            // add-from-othervalue "CatNumber".
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateJsonRootNodeScrapeItem("id");
            // Preview, price and cover all come from nested JSON paths, so they need no extra
            // requests.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateJsonPathScrapeItem("preview.mp3.url");
            retConfig.HtmlScrapeConfig.Price = CreateJsonPathScrapeItem("price.display");
            retConfig.HtmlScrapeConfig.CoverUrl = CreateJsonPathScrapeItem("images.large.url");
            retConfig.HtmlScrapeConfig.Bpm = CreateJsonRootNodeScrapeItem("bpm");
            return retConfig;
        }

        /// <summary>
        /// Derives the stems variant by building the full base config and overriding fields. Scrape
        /// items, cart settings and genres are all inherited.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultBeatportStemsConfig()
        {
            // A fresh base config is built each time, so these overrides never affect the base
            // datasource's own config object.
            TrackDatasourceConfig retConfig = CreateDefaultBeatportConfig();
            // Each name keeps its own version sequence. This 12 is compared only with the stored
            // "BeatportStems" config, never with the base 17.
            retConfig.ConfigurationVersion = 12;
            retConfig.Name = "BeatportStems";
            retConfig.Label = "Beatport Stems";
            retConfig.Description = "Stem tracks from Beatport";
            // The stems URL uses __GenreString__ rather than the split-genre tokens, with the same
            // release-desc sort.
            retConfig.BaseDatasourceURLs = new List<string> { "http://www.beatport.com/genre/__GenreString__/stems?sort=release-desc&per-page=150" };
            // Search is switched off with both an empty BaseSearchURL and CanSearch false. Charts
            // and price rechecks are switched off as well.
            retConfig.BaseSearchURL = "";
            retConfig.CanSearch = false;
            retConfig.CanGetCharts = false;
            retConfig.CanRecheckPrices = false;
            // Only stem formats are offered, keyed by the two stem format keys that follow.
            retConfig.AvailableFormats = new List<APICommon.TrackDatasourceConfig.ValidMusicFormat> { APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossy, APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossless };
            retConfig.LossyStemFormatKey = "stem-lossy";
            retConfig.LosslessStemFormatKey = "stem-lossless";
            // Stems set LosslessWeighting to 0 and use Calculation, unlike the 0.75 per-track
            // weighting they would otherwise inherit.
            retConfig.LosslessWeighting = 0;
            retConfig.LosslessChargeType = LosslessChargeType.Calculation;
            // Stems pages put their items under "stems" instead of "tracks", and this is the only
            // scrape item that changes.
            retConfig.HtmlScrapeConfig.RootTracksPath = CreateJsonRootNodeScrapeItem("stems");
            return retConfig;
        }

        /// <summary>
        /// Builds the album-based config for an HTML store. Genre pages list releases, each release
        /// page is fetched raw, and tracks are read from its rows. Previews are resolved through a
        /// player endpoint at the point of use.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultBleepConfig()
        {
            // Genre values are URL path slugs. With UseDifferentURLsPerGenre true, each genre gets
            // its own base URL through __GenreString__.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 6,
                CodeVersionRequired = "1.27.4.0",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Alternative and Indie", "alternative-indie" },
                    { "Ambient and Modern Classical", "ambient-modern-classical" },
                    { "Bass", "bass" },
                    { "Beats", "beats" },
                    { "Braindance and Breakcore", "braindance-breakcore" },
                    { "Dancefloor and Techno", "dancefloor-techno" },
                    { "Disco", "disco" },
                    { "Drone and Metal", "drone-metal" },
                    { "Drum & Bass", "drum-bass-jungle" },
                    { "Dub, Reggae and Dancehall", "dub-reggae" },
                    { "Dubstep", "dubstep" },
                    { "Dub Techno", "dub-techno" },
                    { "Early Electronics", "early-electronics" },
                    { "Electro and Acid", "electro-acid" },
                    { "Electronic and Electronica", "electronic-electronica" },
                    { "Experimental House and Techno", "experimental-house-techno" },
                    { "Experimental and Noise", "experimental-noise" },
                    { "Experimental Pop and New Wave", "synth-pop" },
                    { "Footwork", "footwork" },
                    { "Grime and Weightless", "grime" },
                    { "Hip Hop", "hip-hop" },
                    { "House", "house" },
                    { "Industrial Techno", "industrial-techno" },
                    { "Jazz", "jazz" },
                    { "Krautrock", "krautrock" },
                    { "Kuduro / Cumbia / Gqom / Hybrid", "global-hybrid" },
                    { "Library and Soundtracks", "library-soundtracks" },
                    { "Minimal Wave and Post-punk", "minimal-wave-post-punk" },
                    { "New Age", "new-age"},
                    { "Soul, Funk and RnB", "soul-funk-rnb" },
                    { "World", "world" }
				},
                Name = "Bleep",
                Label = "Bleep",
                Description = "Tracks from Bleep",
                AlbumScrapeConfig = new TrackDataAlbumScrapeConfig(),
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//li[@data-type='Track']",
                    NextPageUrl = null
                },
                DrillDownScrapeConfig = null,
                DrillDownMatchSource = CreateHtmlAttributeScrapeItem("//div[@class='search-header clearfix']", "class"),
                DrillDownMatchValue = "search-header clearfix",
                BaseDatasourceURLs = new List<string> { "https://bleep.com/stream/__GenreString__/page/1?_select-all-formats=&_format-digital=&format-digital=true&_format-vinyl=&_format-cd=&_format-cassette=" },
                BaseSearchURL = "https://bleep.com/search/query?q=__LOOSETERM__",
                RecheckPricesFields = "title",
                IgnoreGenreWhenSearching = false,
                BaseDatasourceDomain = "https://bleep.com",
                IsAlbumBased = true,
                UseDifferentURLsPerGenre = true,
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = @"MMMM yyyy",
                TaxRate = 0,
                LosslessWeighting = 0.46,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "320 MP3",
                LosslessFormatKey = "WAV",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Dynamic,
                CanUseShoppingCart = true,
                MaxPreviewSeconds = 120,
                PreviewDomain = "cloudfront.net",
    			RelaxPreviewMediaRestrictions = true,
                TimeSensitivePreviews = true
            };

            // Each release on a listing page is a list item whose data-type is ReleaseProduct.
            retConfig.AlbumScrapeConfig.RootAlbumsArrayPath = CreateHtmlNodeScrapeItem("//li[@data-type='ReleaseProduct']");
            // Paging rewrites the "/page/N" segment of the current address. The base URL starts at
            // "/page/1" to match this pattern.
            retConfig.AlbumScrapeConfig.RootAlbumsNextPageUrl = CreateFixedValueItem("currentpage:pattern=/page/__PAGENUMBER__");
            // The release link is a relative href. Both CompleteAsUrl and a complete-as-url step
            // are set, and get-from-url then fetches the release page raw for track scraping.
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl = CreateHtmlAttributeScrapeItem(".//dd[@class='release-title']/a", "href");
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl.CompleteAsUrl = true;
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "raw-response", "")
            };
            // Track rows are list items with data-type Track. The title is the itemprop span
            // inside the track-name span.
            retConfig.HtmlScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//span[@class='track-name']/.//span[@itemprop]");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            // The release title is outside the track row, so it is read from the full document.
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlNodeScrapeItem("//dd[@class='release-title' and @itemprop='name']");
            retConfig.HtmlScrapeConfig.FromReleaseTitle.UseFullDocumentSource = true;
            // MoreInfo is the release page address being scraped, so every track of a release
            // shares it.
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateCurrentUrlScrapeItem();
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlNodeScrapeItem(".//a[@itemprop='byArtist']");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateHtmlNodeScrapeItem("//dd[@class='label']/a");
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateHtmlNodeScrapeItem("//dd[contains(@class, 'product-release-date')]");
            retConfig.HtmlScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem("//img[@itemprop='image']", "src");
            // "." is the track row itself, and its data-id attribute is the catalogue number.
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlAttributeScrapeItem(".", "data-id");
            // The release id is read here and placed into Mask at {0}. resolve-mask then fills the
            // track-number token, giving one player address per track.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateHtmlAttributeScrapeItem(".//a[@data-type='ReleaseProduct']", "data-id");
            // The Mask holds both a {0} slot for the scraped value and a __TRACKNUMBER__ token.
            retConfig.HtmlScrapeConfig.PreviewUrl.Mask = "https://bleep.com/player/resolve/{0}-1-__TRACKNUMBER__";
            retConfig.HtmlScrapeConfig.PreviewUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("resolve-mask", "", "")
            };
            // DelayedScrape fetches the player address raw when the preview is needed.
            // TimeSensitivePreviews is set for this config.
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape = CreateRawSourceScrapeItem();
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "raw-response", "")
            };
            // The first format link in the product-formats list is taken as the price.
            retConfig.HtmlScrapeConfig.Price = CreateHtmlNodeScrapeItem(".//ul[contains(@class, 'product-formats')]/li[1]/a");
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem("//ul[@class='tag-list']/li/a");
            retConfig.HtmlScrapeConfig.Genres.MultiValue = true;
            // ValidateGenres is set after construction here, while other configs set it inside the
            // initialiser.
            retConfig.ValidateGenres = true;

            return retConfig;
        }

        /// <summary>
        /// Builds the album-based config for a store whose listing page is the same for every
        /// genre. Tracks come from a tracklist fragment fetched per release, while release-level
        /// fields are read back from the listing item.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultBoomkatConfig()
        {
            // Genre values are numeric ids. The base URL has no genre token and
            // UseDifferentURLsPerGenre is false, so they do not change the listing address.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 4,
                CodeVersionRequired = "1.20.1.0",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Basic Channel / Dub Techno", "62" },
                    { "Beats / Hip Hop", "54" },
                    { "Dark Ambient / Drone / Metal", "57" },
                    { "Disco / Boogie / Funk", "45" },
                    { "Dub / Reggae", "55" },
                    { "Early Electronic / Soundtracks", "51" },
                    { "Electronic", "46" },
                    { "Extreme / Noise / Computer Music", "56" },
                    { "Folk / Roots", "60" },
                    { "Grime / Fwd", "52" },
                    { "Indie / Alternative", "49" },
                    { "Industrial / Wave / Electro", "47" },
                    { "Jazz / Fusion", "58" },
                    { "Jungle / Footwork", "50" },
                    { "Modern Classical / Ambient", "44" },
                    { "Techno / House", "48" },
                    { "World", "53" },
				},
                Name = "Boomkat",
                Label = "Boomkat",
                Description = "Tracks from Boomkat",
                AlbumScrapeConfig = new TrackDataAlbumScrapeConfig(),
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//div[contains(@class,' track ')]",
                    NextPageUrl = null
                },
                DrillDownScrapeConfig = null,
                DrillDownMatchSource = CreateHtmlAttributeScrapeItem("//div[@class='search-header clearfix']", "class"),
                DrillDownMatchValue = "search-header clearfix",
                BaseDatasourceURLs = new List<string> { "https://boomkat.com/new-releases?per_page=100&q[format]=Download&q[status]=in-stock" },
                BaseSearchURL = "https://boomkat.com/products?per_page=100&q[keywords]=__LOOSETERM__",
                IgnoreGenreWhenSearching = false,
                BaseDatasourceDomain = "https://boomkat.com",
                IsAlbumBased = true,
                RecheckPricesFields = "artist",
                UseDifferentURLsPerGenre = false,
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = @"dd MMMM yyyy",
                TaxRate = 0,
                LosslessWeighting = 0.104,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "320 MP3",
                LosslessFormatKey = "WAV",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "GBP",
                CanUseShoppingCart = true,
                PreviewDomain = "assets.boomkat.com"
            };

            // Each release in the listing is a listing2__product div.
            retConfig.AlbumScrapeConfig.RootAlbumsArrayPath = CreateHtmlNodeScrapeItem("//div[@class='listing2__product']");
            // The next link is a relative href completed against the site address.
            retConfig.AlbumScrapeConfig.RootAlbumsNextPageUrl = CreateHtmlAttributeScrapeItem("//span[@class='next']/a", "href");
            retConfig.AlbumScrapeConfig.RootAlbumsNextPageUrl.CompleteAsUrl = true;
            // The tracklist id attribute fills {0} in the Mask, and the resulting address is
            // fetched raw to get the release's track rows.
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl = CreateHtmlAttributeScrapeItem(".//div[@class='actions']/a", "data-tracklist-id");
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl.Mask = "https://boomkat.com/tracklist/{0}";
            retConfig.AlbumScrapeConfig.AlbumBasedTrackInfoUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "raw-response", "")
            };
            // Track fields come from data- attributes on the link inside each track div.
            retConfig.HtmlScrapeConfig.Title = CreateHtmlAttributeScrapeItem(".//a", "data-name");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            // The album title is read from a rewritten copy of the parent listing item rather than
            // from the tracklist fragment.
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlNodeScrapeItem("//span[@class='album-title']");
            // UseRewrittenParentAlbumItemSource differs from the UseParentAlbumItemSource used
            // below; only this item uses the rewritten form.
            retConfig.HtmlScrapeConfig.FromReleaseTitle.UseRewrittenParentAlbumItemSource = true;
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateHtmlAttributeScrapeItem(".//a", "data-product-url");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.CompleteAsUrl = true;
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlAttributeScrapeItem(".//a", "data-artist");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateHtmlNodeScrapeItem(".//span[@class='catnum']/following-sibling::span/a");
            // Label, date, cover and genres exist only on the listing item, so each is read from
            // the parent album item source.
            retConfig.HtmlScrapeConfig.PublishingLabel.UseParentAlbumItemSource = true;
            // The date header is a preceding sibling of the listing item's parent, parsed with "dd
            // MMMM yyyy".
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateHtmlNodeScrapeItem("./parent::div/preceding-sibling::div[contains(@class,'date-header')]");
            retConfig.HtmlScrapeConfig.ReleaseDate.UseParentAlbumItemSource = true;
            retConfig.HtmlScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem(".//div[@class='img']/a/img", "src");
            retConfig.HtmlScrapeConfig.CoverUrl.UseParentAlbumItemSource = true;
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlAttributeScrapeItem(".//a", "data-audio-player-track");
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateHtmlAttributeScrapeItem(".//a", "data-audio-url");
            retConfig.HtmlScrapeConfig.Price = CreateHtmlAttributeScrapeItem(".//a", "data-format_mp3_price");
            // Genre links on the listing item are capitalised by post-processing.
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem(".//span[@class='genre']/a");
            retConfig.HtmlScrapeConfig.Genres.UseParentAlbumItemSource = true;
            retConfig.HtmlScrapeConfig.Genres.PostProcessing = new List<PostProcess> { new PostProcess("capitalise", "", "") };

            // The drill-down config starts as a copy of HtmlScrapeConfig, and only ReleaseDate is
            // replaced afterwards.
            retConfig.DrillDownScrapeConfig = ObjectCopier.Clone(retConfig.HtmlScrapeConfig);
            // The drill-down date is fetched from the full product page through its details link,
            // instead of the listing's date header.
            retConfig.DrillDownScrapeConfig.ReleaseDate = CreateHtmlAttributeScrapeItem(".//a[@class='full-product-details']", "href");
            retConfig.DrillDownScrapeConfig.ReleaseDate.UseParentAlbumItemSource = true;
            // This item's DateFormat "yyyy-MM-dd" is set on the item itself, while the
            // config-level DateFormat is "dd MMMM yyyy".
            retConfig.DrillDownScrapeConfig.ReleaseDate.DateFormat = @"yyyy-MM-dd";
            // The details href is completed, fetched, and parsed as HTML. The data-release-date
            // attribute then becomes the date value.
            retConfig.DrillDownScrapeConfig.ReleaseDate.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlAttributeScrapeItem(".//a[@data-release-date]", "data-release-date"))
            };
            return retConfig;
        }

        /// <summary>
        /// Builds a JSON config for a store with one compilation listing. Genres are ids, prices
        /// come in hundredths, and release dates arrive as ages in seconds.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultDubseedConfig()
        {
            // With UseDifferentURLsPerGenre and GetGenreFromCurrent both false, one base URL
            // serves all genres. The cart adds by catalogue number through a GET request.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 1,
                CodeVersionRequired = "1.9.1.1",
                Name = "Dubseed",
                Label = "Dubseed",
                Description = "Tracks from Dubseed",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Electronic", "1" },
                    { "House", "2" },
                    { "Hip-Hop/Rap", "3" },
                    { "Trance", "4" },
                    { "Instrumental", "5" },
                    { "Other", "6" },
                    { "Downtempo", "7" },
                    { "Trap", "8" },
                    { "Breakbeat", "9" },
                    { "Drum and Bass", "10" },
                    { "Electroacoustic", "11" },
                },
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//div[@class='full-project ng-scope']",
                    NextPageUrl = null
                },
                BaseDatasourceURLs = new List<string> { "https://www.dubseed.com/player/projects/compilation/2" },
                BaseSearchURL = "",
                IgnoreGenreWhenSearching = false,
                GetGenreFromCurrent = false,
                UseDifferentURLsPerGenre = false,
                BaseDatasourceDomain = "https://www.dubseed.com/",
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = @"dd'%2f'MM'%2f'yyyy",
                UseAffiliateTag = false,
                TaxRate = 0,
                LosslessWeighting = 0,
                LosslessChargeType = LosslessChargeType.Calculation,
                AvailableFormats = new List<APICommon.TrackDatasourceConfig.ValidMusicFormat>
                {
                    APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossless
                },
                LossyFormatKey = "mp3",
                LosslessFormatKey = "wav",
                LossyStemFormatKey = "stem-lossy",
                LosslessStemFormatKey = "stem-lossless",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "USD",
                CartRequiresLogin = true,
                CartLoggedInString = "Profile",
                CartLoginURL = "https://www.dubseed.com/users/sign_in",
                ViewCartURL = "https://www.dubseed.com/cart",
                AddToCartURL = "https://www.dubseed.com/projects/__CATNO__/addtocart",
                AddToCartIsPost = false,
                AddToCartSuppressAffiliateTag = true,
                AddToCartCustomHeaders = new List<string>
                {
                    "Accept-Language: en-US,en;q=0.5",
                    "Accept-Encoding: gzip, deflate, br",
                },
                AddToCartClientAccepts = @"application/json, text/plain, */*",
                AddToCartReferer = ApplicationLogic.RefererString,
                SupressStampingViewCartURL = true,
                AddToCartInBrowser = false,
                CartIsMultiItemCapable = false,
                CanSearch = false,
                MaxSearchPagesToFetch = 2,
                CanRecheckPrices = false,
                CanGetLatest = true,
                CanUseShoppingCart = false,
                FindFriendly = false
            };

            // The artist is the nested user name with any "By " removed. For example "By Name"
            // becomes "Name".
            retConfig.HtmlScrapeConfig.Artist = CreateJsonPathScrapeItem("user.name");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Artist.PostProcessing = new List<PostProcess>
            {
                new PostProcess("replace", "By ", "")
            };
            retConfig.HtmlScrapeConfig.Title = CreateJsonRootNodeScrapeItem("track_name");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            // The project page is the Prefix followed by the CatNumber value, for example id 42
            // gives the prefix followed by 42.
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateOtherValueItem("CatNumber");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.Prefix = "https://www.dubseed.com/project/";
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateFixedValueItem("Unknown");
            retConfig.HtmlScrapeConfig.Genres = CreateJsonPathScrapeItem("genre.name");
            // "age" is a number of seconds. The conversion counts back from now, so 86400 gives
            // the date one day before the current time.
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateJsonRootNodeScrapeItem("age");
            // DateFormat "dd'%2f'MM'%2f'yyyy" keeps %2f as quoted literal text between the parts.
            retConfig.HtmlScrapeConfig.ReleaseDate.PostProcessing = new List<PostProcess>
            {
                new PostProcess("convert-timespan", "seconds", "now-backwards-to-date")
            }; 
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateJsonRootNodeScrapeItem("id");
            // The preview starts as "/player/project/" plus CatNumber. CompleteAsUrl joins it to
            // the base domain before it is fetched.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateOtherValueItem("CatNumber");
            retConfig.HtmlScrapeConfig.PreviewUrl.Prefix = "/player/project/";
            retConfig.HtmlScrapeConfig.PreviewUrl.CompleteAsUrl = true;
            // The fetched JSON's first track wave_url_mp3 is taken, and everything from "?"
            // onwards is dropped.
            retConfig.HtmlScrapeConfig.PreviewUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "parse-json", "tracks.0.wave_url_mp3"),
                new PostProcess("takebefore", "?", "")
            };

            retConfig.HtmlScrapeConfig.CoverUrl = CreateJsonRootNodeScrapeItem("jacket_url");
            // "price" is in hundredths, so 199 divided by 100 gives 1.99.
            retConfig.HtmlScrapeConfig.Price = CreateJsonRootNodeScrapeItem("price");
            retConfig.HtmlScrapeConfig.Price.PostProcessing = new List<PostProcess>
            {
                new PostProcess("math", "divide", "100")
            }; 
            return retConfig;
        }

        /// <summary>
        /// Builds an HTML config for a store listing eight weeks of tracks per genre. Several
        /// fields, including release date and the various-artists marker, come from an extra fetch
        /// of each track's release page.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultJunoConfig()
        {
            // Genre values are path slugs for __GenreString__. GetGenreFromCurrent is true and
            // RequestRateLimitPerMinute is 25.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 17,
                CodeVersionRequired = "1.27.4.0",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Balearic/Downtempo", "downtempo" },
                    { "Bass", "bass" },
                    { "Breakbeat", "breakbeat" },
                    { "Disco/Nu-Disco", "disco" },
                    { "DJ Tools", "dj-tools" },
                    { "Drum And Bass", "drumandbass" },
                    { "Deep Dubstep", "deep-dubstep" },
                    { "Dirty Dubstep/Trap/Grime", "dirty-heavy-dubstep" },
                    { "EDM", "edm"},
                    { "Electro", "electro" },
                    { "Euro Dance/Pop Dance", "dance-pop" },
                    { "Footwork/Juke", "footwork-juke" },
                    { "Broken Beat/Nu Jazz", "broken-beat" },
                    { "Funk", "funk-reissues" },
                    { "International", "international" },
                    { "Jazz", "jazz" },
                    { "Soul", "soul" },
                    { "Gabba", "gabba" },
                    { "Hardstyle", "hardstyle" },
                    { "UK Hardcore", "uk-hardcore" },
                    { "Hip Hop/R&B", "hip-hop" },
                    { "Deep House", "deep-house" },
                    { "Electro House", "electro-house" },
                    { "Funky/Club House", "funky-club-house" },
                    { "Hard House", "hard-house" },
                    { "Minimal/Tech House", "minimal-tech-house" },
                    { "Progressive House", "progressive-house" },
                    { "Scouse House", "scouse-house" },
                    { "Ambient/Drone", "ambient-drone" },
                    { "Coldwave/Synth", "coldwave-synth" },
                    { "Experimental/Electronic", "experimental-electronic" },
                    { "Industrial/Noise", "industrial-noise" },
                    { "Soundtracks", "soundtrack" },
                    { "Pop", "pop" },
                    { "Classics/Ska", "reggae-classics" },
                    { "Dancehall/Ragga", "dancehall-reggae" },
                    { "Dub", "dub-reggae" },
                    { "Roots/Lovers Rock", "roots-reggae" },
                    { "50s/60s", "50s-60s-rocknroll-rhythmandblues" },
                    { "Indie", "indie" },
                    { "Rock", "rock" },
                    { "Hard Techno", "hard-techno" },
                    { "Techno", "techno-music" },
                    { "Hard Trance", "hard-trance" },
                    { "Pop Trance", "pop-trance" },
                    { "Psy/Goa Trance", "psy-goa-trance" },
                    { "Uplifting Trance", "uplifting-trance" },
                    { "UK Garage", "4x4-garage" },
				},
                Name = "JunoDownload",
                Label = "Juno Download",
                Description = "Tracks from Juno Download",
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//div[@data-ua_location='track']",
                    NextPageUrl = CreateHtmlAttributeScrapeItem(".//span[contains(@class,'glyphicon-arrow-right')]/parent::a", "href")
                },
                BaseDatasourceURLs = new List<string> { "https://www.junodownload.com/__GenreString__/eight-weeks/tracks/?order=date_down&items_per_page=500&track_sale_format=mp3_192" },
                BaseChartURLs = new List<string> { "https://www.junodownload.com/__GenreString__/charts/bestsellers/this-week/tracks/?items_per_page=100&track_sale_format=mp3_192" },
                BaseSearchURL = "https://www.junodownload.com/search/?q[all][0]=__LOOSETERM__&solrorder=&submit-search=SEARCH&list_view=tracks&torder=date_down&items_per_page=500&track_sale_format=mp3_192",
                FetchUrlQueryParameters = @"torder=date_down&items_per_page=500&track_sale_format=mp3_192",
                IgnoreGenreWhenSearching = false,
                GetGenreFromCurrent = true,
                BaseDatasourceDomain = "https://www.junodownload.com",
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = "d MMMM, yyyy",
                AffiliateId = "YOUR_JUNO_AFFILIATE_ID",
                AffiliateTag = "ref",
                UseAffiliateTag = true,
                TaxRate = 0,
                LosslessWeighting = 1.99,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "mp3_192",
                LosslessFormatKey = "wav",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Dynamic,
                CartRequiresLogin = false,
                CartLoginURL = "https://www.junodownload.com/cart/",
                ViewCartURL = "https://www.junodownload.com/cart/",
                AddToCartURL = "https://www.junodownload.com/cart/add/__CATNO__/?track_sale_format=__FORMAT__",
                CanGetCharts = true,
                ChartTitle = "Juno Top 100 Bestsellers",
                StopWhenReleaseDateInFuture = true,
                RequestRateLimitPerMinute = 25
            };

            // The various-artists marker is read from the release page itself. MoreInfo is
            // completed, fetched and parsed for the by-artist heading.
            retConfig.HtmlScrapeConfig.VariousArtistsIdentifier = CreateOtherValueItem("MoreInfo");
            retConfig.HtmlScrapeConfig.VariousArtistsIdentifier.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlNodeScrapeItem("//h2[@itemprop='byArtist']"))
            };
            // The next-page href is entity-encoded, so "&amp;" must be decoded before the address
            // is used.
            retConfig.HtmlScrapeConfig.NextPageUrl.DecodeHtmlEntities = true;
            // Track rows are divs with data-ua_location "track", and the title is the juno-title
            // link text.
            retConfig.HtmlScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//a[@class='juno-title']");
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlNodeScrapeItem(".//div[contains(text(), 'From release:')]/a");
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateHtmlAttributeScrapeItem(".//a[@class='juno-title']", "href");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.CompleteAsUrl = true;
            retConfig.HtmlScrapeConfig.MoreInfoUrl.AddAffiliateTag = true;
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlNodeScrapeItem(".//div[contains(@class,'juno-artist')]/a");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Artist.SwitchCommaSeparatedNameParts = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateHtmlNodeScrapeItem(".//a[@class='juno-label']");
            retConfig.HtmlScrapeConfig.PublishingLabel.DecodeHtmlEntities = true;
            // The release date takes the same route as the various-artists marker: the MoreInfo
            // page is fetched and its datePublished span read.
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateOtherValueItem("MoreInfo");
            retConfig.HtmlScrapeConfig.ReleaseDate.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlNodeScrapeItem(".//span[@itemprop='datePublished']"))
            };
            // "." is the track row, whose id attribute holds the catalogue number.
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlAttributeScrapeItem(".", "id");            
            // The row id is cut down to its first number. For example "item-123-456" becomes
            // "123-456" and then "123".
            retConfig.HtmlScrapeConfig.CatalogueNumber.PostProcessing = new List<PostProcess>
            {
                new PostProcess("replace", "item-", ""),
                new PostProcess("takebefore", "-", "")
            };
            // The preview address is the play button's data-href.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateHtmlAttributeScrapeItem(".//button[contains(@class,'ultraplayer_play')]", "data-href");
            retConfig.HtmlScrapeConfig.Price = CreateHtmlNodeScrapeItem(".//button[@data-ua_action='add to cart']/following::div[@class='text-cta']");
            // Reads data-src or src. The thumbnail path is then rewritten, so ".../150/abc.jpg"
            // becomes ".../full/abc-BIG.jpg".
            retConfig.HtmlScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem(".//img", "data-src|src");
            retConfig.HtmlScrapeConfig.CoverUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("replace", ".com/150/", ".com/full/"),
                new PostProcess("replace", ".jpg", "-BIG.jpg")
            };
            // The BPM text keeps only its leading digits, so "124 BPM" gives "124".
            retConfig.HtmlScrapeConfig.Bpm = CreateHtmlNodeScrapeItem(".//span[@class='bpm-value']");
            retConfig.HtmlScrapeConfig.Bpm.PostProcessing = new List<PostProcess>
            {
                new PostProcess("take-just-numbers", "from-start", "")
            };
            // Genres are the text nodes following the br inside the release header div.
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem(".//div[@data-ua_location='release header']/div/br/following::text()");
            return retConfig;
        }

        /// <summary>
        /// Derives the stems variant from a fresh base config. The genre-token URL changes to the
        /// stems listing, and search and charts are switched off.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultJunoStemsConfig()
        {
            // All scrape items, including the release-page fetches and the affiliate settings,
            // come from the base config unchanged.
            TrackDatasourceConfig retConfig = CreateDefaultJunoConfig();
            retConfig.ConfigurationVersion = 13;
            retConfig.Name = "JunoDownloadStems";
            retConfig.Label = "Juno Download Stems";
            retConfig.Description = "Stem tracks from Juno Download";
            // The same genre slugs fill __GenreString__ in the stems path.
            retConfig.BaseDatasourceURLs = new List<string> { "https://www.junodownload.com/__GenreString__/stems/tracks/?torder=date_down&items_per_page=500&track_sale_format=mp3_192" };
            retConfig.BaseSearchURL = "";
            retConfig.CanSearch = false;
            retConfig.CanGetCharts = false;
            retConfig.CanRecheckPrices = false;
            retConfig.AvailableFormats = new List<APICommon.TrackDatasourceConfig.ValidMusicFormat> { APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossy, APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossless };
            retConfig.LossyStemFormatKey = "stem-lossy";
            retConfig.LosslessStemFormatKey = "stem-lossless";
            retConfig.LosslessWeighting = 0;
            retConfig.LosslessChargeType = LosslessChargeType.Calculation;
            return retConfig;
        }

        /// <summary>
        /// Builds a JSON API config. Tracks come from a "collection" array with a next_href link,
        /// previews are resolved through a stream endpoint, and a stop marker ends scraping.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultSoundcloudConfig()
        {
            // The client id is put into the base, search and preview addresses. Changing it here
            // updates all three.
            string clientId = @"YOUR_SOUNDCLOUD_CLIENT_ID";
            // Genre values equal their keys and go into the genres query parameter. Price is a
            // fixed "0".
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 3,
                CodeVersionRequired = "1.16.1.0",
                Name = "Soundcloud",
                Label = "Soundcloud",
                Description = "Tracks from Soundcloud",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Downtempo", "Downtempo" },
                    { "Bass", "Bass" },
                    { "Breakbeat", "Breakbeat" },
                    { "Disco", "Disco" },
                    { "DJ Tools", "DJ Tools" },
                    { "Drum And Bass", "Drum And Bass" },
                    { "Dubstep", "Dubstep" },
                    { "Deep House", "Deep House" },
                    { "EDM", "EDM"},
                    { "Electro", "Electro" },
                    { "Electronic", "Electronic" },
                    { "Funk", "Funk" },
                    { "Gabba", "Gabba" },
                    { "Garage", "Garage" },
                    { "Goa Trance", "Goa Trance" },
                    { "Hardcore", "Hardcore" },
                    { "Hard House", "Hard House" },
                    { "Hip Hop", "Hip Hop" },
                    { "House", "House" },
                    { "Indie", "Indie" },
                    { "Jazz", "Jazz" },
                    { "Leftfield", "Leftfield" },
                    { "Tech House", "Tech House" },
                    { "Pop", "Pop" },
                    { "Progressive House", "Progressive House" },
                    { "Reggae", "Reggae" },
                    { "Rock", "Rock" },
                    { "Soul", "Soul" },
                    { "Techno", "Techno" },
                    { "Trance", "Trance" },
                    { "World", "World" },
                    { "Ambient", "Ambient" },
                    { "Modern Classical", "Modern Classical" },
                    { "Beats", "Beats" },
                    { "Drone", "Drone" },
                    { "Dub", "Dub" },
                    { "Dancehall", "Dancehall" },
                    { "Dub Techno", "Dub Techno" },
                    { "Acid", "Acid" },
                    { "Electronica", "Electronica" },
                    { "Grime", "Grime" },
                    { "Industrial Techno", "Industrial Techno" },
                    { "New Age", "New Age"},
                    { "Acoustic", "Acoustic" },
                    { "Alternative Hip Hop", "Alternative Hip Hop" },
                    { "Alternative Rock", "Alternative Rock" },
                    { "Avantgarde", "Avantgarde" },
                    { "Black Metal", "Black Metal" },
                    { "Boombap", "Boombap" },
                    { "Instrumental Hip Hop", "Instrumental Hip Hop" },
                    { "Neo Soul", "Neo Soul" },
                    { "Punk", "Punk" },
                    { "R&B", "R&B" },
                    { "Underground Rap", "Underground Rap" },
                    { "World Music", "World Music" },
                    { "Nu Disco", "Nu Disco" },
                    { "Trap", "Trap" },
                    { "Minimal", "Minimal" },
                    { "Chillout", "Chillout" },
                    { "Ambient Electronic", "Ambient Electronic" },
                    { "Soundtrack", "Soundtrack"},
                    { "Experimental", "Experimental"},
                    { "Industrial", "Industrial"},
                    { "Lounge", "Lounge"},
                    { "Trip Hop", "Trip Hop"},
                    { "Chill", "Chill"},
                    { "Glitch Hop", "Glitch Hop" },
                    { "Bass Music", "Bass Music" },
                    { "Jungle", "Jungle" },
                    { "Lofi", "Lofi"},
                    { "Rap", "Rap" },
                    { "Neurofunk", "Neurofunk" },
                    { "Techstep", "Techstep" },
                    { "Breaks", "Breaks" },
                    { "Psytrance", "Psytrance" },
                    { "Progressive Trance", "Progressive Trance" },
                    { "Psychedelic Trance", "Psychedelic Trance" },
                    { "Psychedelic", "Psychedelic"},
                    { "Glitch", "Glitch"},
                    { "Breakcore", "Breakcore" },
                    { "Noise", "Noise" },
                    { "Future Funk", "Future Funk" },
                    { "Roots", "Roots" },
                    { "Ska", "Ska" },
                    { "Piano", "Piano" },
                    { "Guitar", "Guitar" },
                    { "Witch house", "Witch house" },
                    { "Dark Ambient", "Dark Ambient" },
                    { "Juke", "Juke" },
                    { "Footwork", "Footwork" },
                    { "Vaporwave", "Vaporwave" },
                { "Synthwave", "Synthwave" },
                },
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = null,
                    RootTracksPath = CreateJsonRootNodeScrapeItem("collection"),
                    NextPageUrl = CreateJsonRootNodeScrapeItem("next_href")
                },
                BaseDatasourceURLs = new List<string>
                {
                    @"https://api.soundcloud.com/tracks?client_id=" + clientId + "&app_version=1482419121&genres=__GenreString__&order=created_at&limit=200&linked_partitioning=1"
                },
                BaseSearchURL = @"https://api.soundcloud.com/tracks?q=__LOOSETERM__&client_id=" + clientId + "&app_version=1482419121&order=created_at&limit=200&linked_partitioning=1",
                IgnoreGenreWhenSearching = false,
                GetGenreFromCurrent = false,
                StopWhenOlderTrackFound = false,
                BaseDatasourceDomain = @"https://api.soundcloud.com/",
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = @"yyyy/MM/dd",
                CartRequiresLogin = false,
                CartLoginURL = "",
                ViewCartURL = "",
                AddToCartURL = "",
                CanUseShoppingCart = true,
                FixedCurrencyCode = "GBP"
            };
            // The API escapes slashes in JSON strings, so next_href, permalink, date and artwork
            // all replace "\/" with "/".
            retConfig.HtmlScrapeConfig.NextPageUrl.PostProcessing = new List<PostProcess> { new PostProcess("replace", @"\/", "/") };
            retConfig.HtmlScrapeConfig.Artist = CreateJsonPathScrapeItem("user.username");
            retConfig.HtmlScrapeConfig.Title = CreateJsonRootNodeScrapeItem("title");
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateJsonRootNodeScrapeItem("permalink_url");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.PostProcessing = new List<PostProcess> { new PostProcess("replace", @"\/", "/") };
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateFixedValueItem("Soundcloud");
            retConfig.HtmlScrapeConfig.Genres = CreateJsonRootNodeScrapeItem("genre");
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateJsonRootNodeScrapeItem("created_at");
            retConfig.HtmlScrapeConfig.ReleaseDate.PostProcessing = new List<PostProcess> { new PostProcess("replace", @"\/", "/") };
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateJsonRootNodeScrapeItem("id");
            // The preview starts from the CatNumber value (the track "id") and gets the stream
            // prefix and suffix added around it.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateOtherValueItem("CatNumber");
            // The suffix carries the client id so the stream endpoint can be called without other
            // parameters.
            retConfig.HtmlScrapeConfig.PreviewUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("add-prefix", @"https://api.soundcloud.com/i1/tracks/", ""),
                new PostProcess("add-suffix", @"/streams?format=json&client_id=" + clientId + "&app_version=1482419121", "")
            };
			// The stream endpoint is fetched when the preview is needed. Its preview_mp3_128_url
			// is unescaped in the same way as the other fields.
			retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape = CreateRawSourceScrapeItem();
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "parse-json", "preview_mp3_128_url"),
                new PostProcess("replace", @"\/", "/")
            };
            // Only one format is offered, keyed as "mp3".
            retConfig.AvailableFormats = new List<APICommon.TrackDatasourceConfig.ValidMusicFormat> { APICommon.TrackDatasourceConfig.ValidMusicFormat.MpThree256 };
            retConfig.LossyFormatKey = "mp3";
            retConfig.TimeSensitivePreviews = true;
			retConfig.RelaxPreviewMediaRestrictions = true;
            retConfig.PreviewDomain = @"https://api.soundcloud.com";
			retConfig.HtmlScrapeConfig.CoverUrl = CreateJsonRootNodeScrapeItem("artwork_url");
			retConfig.HtmlScrapeConfig.CoverUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("replace", @"\/", "/")
			};
			retConfig.HtmlScrapeConfig.Price = CreateFixedValueItem("0");
            retConfig.HtmlScrapeConfig.Bpm = CreateJsonRootNodeScrapeItem("bpm");
            // The stop marker reads each track's root "downloadable" field, with StopMatch "false"
            // as the value it matches against.
            var stopMark = CreateJsonRootNodeScrapeItem("downloadable");
            stopMark.StopMatch = "false";
            retConfig.HtmlScrapeConfig.StopMarkers = new List<TrackDataItemConfig> { stopMark };
            return retConfig;
        }

        /// <summary>
        /// Builds an HTML config for a store that uses favourites as its cart and supports form
        /// login. Artist and title are split from one link text, and BPM is read from each track
        /// page.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultSoundeoConfig()
        {
            // Genre values are numeric ids for the genreFilter parameter. Keys containing "&" are
            // written in entity form such as "&amp;", unlike the other configs' keys.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 12,
                CodeVersionRequired = "1.23.5.0",
                Name = "Soundeo",
                Label = "Soundeo",
                Description = "Tracks from Soundeo",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Afro House" , "89" },
                    { "Big Room" , "79" },
                    { "Breaks" , "9" },
                    { "Dance" , "39" },
                    { "Deep House" , "12" },
                    { "DJ Tools" , "16" },
                    { "Drum &amp; Bass" , "1" },
                    { "Dubstep" , "18" },
                    { "Electro House" , "17" },
                    { "Electronica / Downtempo" , "3" },
                    { "Funk / Soul / Disco" , "40" },
                    { "Funky / Groove / Jackin' House" , "81" },
                    { "Future House" , "65" },
                    { "Garage / Bassline / Grime" , "86" },
                    { "Glitch Hop" , "49"},
                    { "Hard Dance" , "8" },
                    { "Hardcore / Hard Techno" , "2" },
                    { "Hip-Hop / R&amp;B" , "38" },
                    { "House" , "5" },
                    { "Indie Dance / Nu Disco" , "37" },
                    { "Leftfield Bass" , "85" },
                    { "Leftfield House &amp; Techno" , "80" },
                    { "Melodic House &amp; Techno" , "90" },
                    { "Minimal / Deep Tech" , "14" },
                    { "Progressive House" , "15" },
                    { "Psy-Trance" , "13" },
                    { "Reggae / Dancehall / Dub" , "41" },
                    { "Tech House" , "11" },
                    { "Techno" , "6" },
                    { "Trance" , "7" },
                    { "Trap / Future Bass" , "87" },
                { "World" , "43" },
			},
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//div[@class='trackitem']",
                    NextPageUrl = CreateHtmlAttributeScrapeItem(".//div[@class='pagination']/ul/li[@class='active']/following-sibling::li/a", "href")
                },
                BaseDatasourceURLs = new List<string> { @"https://soundeo.com/list/tracks?availableFilter=1&artistFilter=&labelFilter=&genreFilter=__GenreString__&timeFilter=0&bpmFilter=0,260&keyFilter=&modeFilter=1" },
                BaseSearchURL = @"https://soundeo.com/search?q=__LOOSETERM__&availableFilter=1",
                BaseVoteURL = @"https://soundeo.com/search?q=__LOOSETERM__&availableFilter=0",
                IgnoreGenreWhenSearching = false,
                GetGenreFromCurrent = false,
                UseDifferentURLsPerGenre = false,
                BaseDatasourceDomain = "https://soundeo.com",
                UserAgent = @"Mozilla/5.0 (Windows NT 6.1; WOW64; rv:49.0) Gecko/20100101 Firefox/49.0",
                DateFormat = @"yyyy-MM-dd",
                AffiliateId = "YOUR_SOUNDEO_AFFILIATE_ID",
                AffiliateTag = "i",
                UseAffiliateTag = true,
                TaxRate = 0,
                LosslessWeighting = 0,
                LosslessChargeType = LosslessChargeType.Calculation,
                LossyFormatKey = "mp3",
                LosslessFormatKey = "wav",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "USD",
                CartRequiresLogin = true,
                CartLoggedInString = "top-menu-logout",
                CartLoginURL = "https://soundeo.com/account/favorites",
                ViewCartURL = "https://soundeo.com/account/favorites",
                AddToCartURL = "https://soundeo.com/tracks/favor/__CATNO__",
                AddToCartIsPost = true,
                AddToCartSuppressAffiliateTag = true,
                AddToCartCustomHeaders = new List<string>
                {
                    "Accept-Language: en-US,en;q=0.5",
                    "X-Requested-With: XMLHttpRequest",
                    "Accept-Encoding: gzip, deflate",
                },
                AddToCartClientAccepts = @"application/json, text/javascript, */*; q=0.01",
                AddToCartReferer = ApplicationLogic.RefererString,
                SupressStampingViewCartURL = true,
                AddToCartInBrowser = false,
                CartIsMultiItemCapable = false,
                HasOfflineContentRights = true,
                CanSearch = true,
                MaxSearchPagesToFetch = 2,
                CanRecheckPrices = true,
                CanGetLatest = true,
                FindFriendly = true,
                CanUseAuthentication = true,
                AuthenticationRequired = false,
                AuthenticationURL = @"https://soundeo.com/account/logoreg",
                AuthenticationSuccessCriteria = "\"Welcome!\"",
                AuthenticationParameters = new List<SerializableKeyValuePair<string,string>>
                {
                    new SerializableKeyValuePair<string, string>("data[User][login]", "__USERNAME__"),
                    new SerializableKeyValuePair<string, string>("data[User][password]", "__PASSWORD__")
                },
                AuthenticationHeaders = new List<SerializableKeyValuePair<string, string>>
                {
                    new SerializableKeyValuePair<string, string>("Accept", "application/json, text/javascript, */*; q=0.01"),
                    new SerializableKeyValuePair<string, string>("Content-Type", @"application/x-www-form-urlencoded; charset=UTF-8"),
                    new SerializableKeyValuePair<string, string>("X-Requested-With", "XMLHttpRequest")
                },
                AuthenticationCredentialsWalletKey = "SoundeoWeb"
            };

            // The next link is the sibling after the active pagination item. It is completed as a
            // URL and its entities are decoded.
            retConfig.HtmlScrapeConfig.NextPageUrl.CompleteAsUrl = true;
            retConfig.HtmlScrapeConfig.NextPageUrl.DecodeHtmlEntities = true;
            // Artist and Title read the same link text. takebeforelast and takeafterlast split at
            // the last " - ", so "A - B - C" gives artist "A - B" and title "C".
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlNodeScrapeItem(".//div[@class='info']/strong/a");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Artist.PostProcessing = new List<PostProcess> { new PostProcess("takebeforelast", " - ", "") };
            retConfig.HtmlScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//div[@class='info']/strong/a");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Title.PostProcessing = new List<PostProcess> { new PostProcess("takeafterlast", " - ", "") };
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlNodeScrapeItem(".//div[@class='info']/span/a");
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateHtmlAttributeScrapeItem(".//div[@class='info']/strong/a", "href");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.CompleteAsUrl = true;
            retConfig.HtmlScrapeConfig.MoreInfoUrl.AddAffiliateTag = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateHtmlNodeScrapeItem(".//div[@class='info']/span/a[2]");
            retConfig.HtmlScrapeConfig.PublishingLabel.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem(".//div[@class='info']/span/a[3]");
            retConfig.HtmlScrapeConfig.Genres.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateHtmlNodeScrapeItem(".//div[@class='info']/span/i[2]/following-sibling::text()");
            // The button's data attributes supply both the catalogue number and the preview
            // address, so no extra request is needed.
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlAttributeScrapeItem(".//button", "data-track-id");
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateHtmlAttributeScrapeItem(".//button", "data-track-url");
            retConfig.HtmlScrapeConfig.CoverUrl = CreateHtmlAttributeScrapeItem(".//a[2]/img", "src");
            // The small cover is swapped for the larger one by rewriting "-30." to "-300.", so
            // "x-30.jpg" becomes "x-300.jpg".
            retConfig.HtmlScrapeConfig.CoverUrl.PostProcessing = new List<PostProcess> { new PostProcess("replace", "-30.", "-300.") };
            // Price is fixed at "0.50" rather than scraped.
            retConfig.HtmlScrapeConfig.Price = CreateFixedValueItem("0.50");
            // BPM needs a fetch of the track page, and the value is read from a fixed cell of its
            // info table.
            retConfig.HtmlScrapeConfig.Bpm = CreateHtmlAttributeScrapeItem(".//div[@class='info']/strong/a", "href");
            retConfig.HtmlScrapeConfig.Bpm.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlNodeScrapeItem(".//div[@class='info']/table/tbody/tr[3]/td[4]/a"))
            };

            return retConfig;
        }

        /// <summary>
        /// Builds an HTML config for a store with per-genre just-added listings, charts and search.
        /// Release title, cover and BPM each come from an extra fetch of the track page.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultTraxsourceConfig()
        {
            // Genre values are numeric ids. The chart URL uses both __GenreValue__ and
            // __GenreKey__, while the listing uses __GenreString__.
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 6,
                CodeVersionRequired = "1.23.3.0",
                Name = "Traxsource",
                Label = "Traxsource",
                Description = "Tracks from Traxsource",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Accapella", "7" },
                    { "Afro / Latin / Brazilian", "23" },
                    { "Afro House", "27" },
                    { "Beats", "9" },
                    { "Broken Beat / Nu-Jazz", "2" },
                    { "Classic House", "12" },
                    { "Deep House", "13" },
                    { "DJ Tools", "8" },
                    { "Efx", "10" },
                    { "Electro House", "11" },
                    { "Electronica", "5" },
                    { "House", "4" },
                    { "Jackin House", "15" },
                    { "Leftfield", "14" },
                    { "Lounge / Chill Out", "1" },
                    { "Minimal", "16" },
                    { "Nu Disco / Indie Dance", "17" },
                    { "Progressive House", "19" },
                    { "R&B / Hip Hop", "6" },
                    { "Soul / Funk / Disco", "3" },
                    { "Soulful House", "24" },
                    { "Sounds, Samples & Loops", "21" },
                    { "Tech House", "18" },
                    { "Techno", "20" },
				},
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = "//div[@data-trid]",
                    NextPageUrl = CreateHtmlAttributeScrapeItem(".//span[contains(@class,'next')]/a", "data-pg")
                },
                BaseDatasourceURLs = new List<string> { @"https://www.traxsource.com/just-added?cn=tracks&ipp=100&ob=r_date&gf=__GenreString__" },
                BaseChartURLs = new List<string> { "https://www.traxsource.com/genre/__GenreValue__/__GenreKey__/top/tracks" },
                BaseSearchURL = @"https://www.traxsource.com/search/tracks?term=__LOOSETERM__&eml=9454",
                IgnoreGenreWhenSearching = false,
                UseDifferentURLsPerGenre = false,
                BaseDatasourceDomain = "https://www.traxsource.com",
                FollowRequiredForExtraData = true,
                UserAgent = ApplicationLogic.UserAgentString,
                DateFormat = @"yyyy-MM-dd",
                TaxRate = 0,
                LosslessWeighting = 0.75,
                LosslessChargeType = LosslessChargeType.Surcharge,
                LossyFormatKey = "mp3",
                LosslessFormatKey = "wav",
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "USD",
                CartRequiresLogin = true,
                CartLoggedInString = @"class=""user-dropdown""",
                CartLoginURL = "https://traxsource.com",
                ViewCartURL = "https://traxsource.com/cart",
                AddToCartURL = "https://traxsource.com/scripts/shopcart.php?act=sc_add&title_id=__TITLEID__&track_id=__CATNO__&bitrate=__FORMAT__",
                CanSearch = true,
                MaxSearchPagesToFetch = 10,
                CanRecheckPrices = true,
                CanGetLatest = true,
                FindFriendly = true,
                CanGetCharts = true,
                ChartTitle = "Traxsource Top 100"
            };

            // The next link's data-pg holds only a page number, so the Prefix turns "3" into
            // "currentpage:parameterWithValue=page|3".
            retConfig.HtmlScrapeConfig.NextPageUrl.Prefix = "currentpage:parameterWithValue=page|";
            retConfig.HtmlScrapeConfig.Artist = CreateHtmlNodeScrapeItem(".//a[contains(@class,'com-artists')]");
            retConfig.HtmlScrapeConfig.Artist.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Title = CreateHtmlNodeScrapeItem(".//div[contains(@class,'title')]/a");
            retConfig.HtmlScrapeConfig.Title.DecodeHtmlEntities = true;
            // The release title is read from the track page, fetched from the title link's href.
            retConfig.HtmlScrapeConfig.FromReleaseTitle = CreateHtmlAttributeScrapeItem(".//div[contains(@class,'title')]/a", "href");
            retConfig.HtmlScrapeConfig.FromReleaseTitle.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlNodeScrapeItem(".//div[@class='tr-info']/div[contains(@class,'ttl-info')]/a"))
            };
            retConfig.HtmlScrapeConfig.MoreInfoUrl = CreateHtmlAttributeScrapeItem(".//div[contains(@class,'title')]/a", "href");
            retConfig.HtmlScrapeConfig.MoreInfoUrl.CompleteAsUrl = true;
            retConfig.HtmlScrapeConfig.MoreInfoUrl.AddAffiliateTag = true;
            retConfig.HtmlScrapeConfig.PublishingLabel = CreateHtmlNodeScrapeItem(".//div[contains(@class,'label')]/a");
            retConfig.HtmlScrapeConfig.PublishingLabel.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.Genres = CreateHtmlNodeScrapeItem(".//div[contains(@class,'genre')]/a");
            retConfig.HtmlScrapeConfig.Genres.DecodeHtmlEntities = true;
            retConfig.HtmlScrapeConfig.ReleaseDate = CreateHtmlNodeScrapeItem(".//div[contains(@class,'r-date')]");
            retConfig.HtmlScrapeConfig.CatalogueNumber = CreateHtmlAttributeScrapeItem(".", "data-trid");
            // Track rows carry data-trid, which is both the catalogue number and the id appended
            // to the playlist script address.
            retConfig.HtmlScrapeConfig.PreviewUrl = CreateOtherValueItem("CatNumber");
            retConfig.HtmlScrapeConfig.PreviewUrl.PostProcessing = new List<PostProcess> { new PostProcess("add-prefix", "https://w-static.traxsource.com/scripts/playlist.php?tracks=", "") };
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape = CreateRawSourceScrapeItem();
            // The playlist response is searched with the pattern mp3: "(.+?)". The lazy capture
            // stops at the first closing quote.
            retConfig.HtmlScrapeConfig.PreviewUrl.DelayedScrape.PostProcessing = new List<PostProcess> { new PostProcess("get-from-url", "parse-string", @"mp3: ""(.+?)""") };
            retConfig.TimeSensitivePreviews = true;
            retConfig.PreviewDomain = "w-static.traxsource.com";
            // The cover is the og:image meta content of the MoreInfo page. MoreInfoUrl already has
            // CompleteAsUrl set, so this chain has no complete-as-url step.
            retConfig.HtmlScrapeConfig.CoverUrl = CreateOtherValueItem("MoreInfo");
            retConfig.HtmlScrapeConfig.CoverUrl.PostProcessing = new List<PostProcess>
            {
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlAttributeScrapeItem("//meta[@property='og:image']", "content"))
            };
            retConfig.HtmlScrapeConfig.Price = CreateHtmlNodeScrapeItem(".//span[@class='price']");
            retConfig.HtmlScrapeConfig.Price.DecodeHtmlEntities = true;
            // BPM comes from a fixed cell in the second details table of the track page.
            retConfig.HtmlScrapeConfig.Bpm = CreateHtmlAttributeScrapeItem(".//div[contains(@class,'title')]/a", "href");
            retConfig.HtmlScrapeConfig.Bpm.PostProcessing = new List<PostProcess>
            {
                new PostProcess("complete-as-url", "", ""),
                new PostProcess("get-from-url", "parse-html", "", CreateHtmlNodeScrapeItem(".//div[@class='tr-details']/table[2]/tr[2]/td[6]"))
            };
            return retConfig;
        }

        /// <summary>
        /// Derives the stems variant from a fresh base config. The genre token is replaced by a
        /// fixed listing filter, and search, charts and price rechecks are switched off.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultTraxsourceStemsConfig()
        {
            // BaseSearchURL and BaseChartURLs are inherited unchanged, while CanSearch and
            // CanGetCharts are set false.
            TrackDatasourceConfig retConfig = CreateDefaultTraxsourceConfig();
            retConfig.ConfigurationVersion = 5;
            retConfig.Name = "TraxsourceStems";
            retConfig.Label = "Traxsource Stems";
            retConfig.Description = "Stem tracks from Traxsource";
            // The gf value is fixed at 28 instead of __GenreString__, so every selected genre
            // reads the same listing.
            retConfig.BaseDatasourceURLs = new List<string> { "https://www.traxsource.com/just-added?cn=tracks&ipp=100&ob=r_date&gf=28" };
            retConfig.CanSearch = false;
            retConfig.CanRecheckPrices = false;
            retConfig.CanGetCharts = false;
            retConfig.AvailableFormats = new List<APICommon.TrackDatasourceConfig.ValidMusicFormat> { APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossy, APICommon.TrackDatasourceConfig.ValidMusicFormat.StemLossless };
            retConfig.LossyStemFormatKey = "stem-lossy";
            retConfig.LosslessStemFormatKey = "stem-lossless";
            retConfig.LosslessWeighting = 0;
            retConfig.LosslessChargeType = LosslessChargeType.Calculation;
            return retConfig;
        }

        /// <summary>
        /// Builds a config holding URLs, genres, pricing and cart settings only. It sets no
        /// per-field scrape items, and RootTracksElementXPath and NextPageUrl are null.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultWhatPeoplePlayConfig()
        {
            // Genre values mostly match their keys. The value for "IndieDance/Alternative" is
            // "IndieDance/Alt.".
            TrackDatasourceConfig retConfig = new TrackDatasourceConfig
            {
                ConfigurationVersion = 3,
                CodeVersionRequired = "1.23.3.0",
                Name = "What People Play",
                Label = "What People Play",
                Description = "Tracks from WhatPeoplePlay.com",
                AvailableGenres = new SerializableDictionary<string, string>()
                { 
                    { "Acid", "Acid" },
                    { "Alternative/Indie Rock", "Alternative/Indie Rock" },
                    { "Ambient", "Ambient" },
                    { "Breaks", "Breaks" },
                    { "Chicago/Detroit", "Chicago/Detroit" },
                    { "Chill Out / Lounge", "Chill Out / Lounge" },
                    { "Classics", "Classics"},
                    { "Country/Folk", "Country/Folk" },
                    { "Deep House", "Deep House" },
                    { "Detroit Techno", "Detroit Techno" },
                    { "Drum+Bass,Breaks", "Drum+Bass,Breaks" },
                    { "Dubstep/Breaks", "Dubstep/Breaks" },
                    { "Dub Techno", "Dub Techno" },
                    { "Electro", "Electro" },
                    { "Electro House", "Electro House" },
                    { "Electronica", "Electronica" },
                    { "Hard Techno", "Hard Techno" },
                    { "HipHop", "HipHop" },
                    { "House", "House" },
                    { "IndieDance/Alternative", "IndieDance/Alt." },
                    { "Italo/Cosmic", "Italo/Cosmic" },
                    { "Juke/Booty/Ghettotech", "Juke/Booty/Ghettotech" },
                    { "Minimal", "Minimal" },
                    { "Nu Disco / Soul", "Nu Disco / Soul" },
                    { "Progressive", "Progressive" },
                    { "Reggae/ Dub", "Reggae/ Dub" },
                    { "Soul+Funk", "Soul+Funk" },
                    { "Tech House", "Tech House" },
                    { "Techno", "Techno" },
                    { "UK Funky/ Garage", "UK Funky/ Garage" },
                    { "80s Pop/ Wave", "80s Pop/ Wave" },
				},
                HtmlScrapeConfig = new TrackDataHtmlScrapeConfig
                {
                    RootTracksElementXPath = null,
                    NextPageUrl = null
                },
                BaseDatasourceURLs = new List<string> { "https://www.whatpeopleplay.com/genres/null/id/all/order/releasedate/items/50/" },
                BaseChartURLs = new List<string> { "https://www.whatpeopleplay.com/topseller_all/aspect/track/context/14days/orderBy/topsellerPosition/itemsPerPage/100" },
                BaseSearchURL = "https://www.whatpeopleplay.com/search/releases/__LOOSETERM__/showall",
                UseDifferentURLsPerGenre = false,
                BaseDatasourceDomain = "https://www.whatpeopleplay.com",
                RelaxPreviewMediaRestrictions = true,
                UserAgent = ApplicationLogic.UserAgentString,
                TaxRate = 0,
                LosslessWeighting = 1.99,
                LosslessChargeType = LosslessChargeType.Surcharge,
                CurrencyNeedsSettingOnSession = false,
                CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed,
                FixedCurrencyCode = "EUR",
                CartRequiresLogin = false,
                CartLoginURL = "https://www.whatpeopleplay.com/profile/login/",
                ViewCartURL = "https://www.whatpeopleplay.com/profile/cart/",
                AddToCartURL = "https://www.whatpeopleplay.com/ajax/addToCart/__CATNO__",
                AddToCartIsPost = true,
                CanGetCharts = true,
                ChartTitle = "What People Play Top Sellers"
            };
            return retConfig;
        }

        /// <summary>
        /// Derives the stems variant from a fresh base config. It changes the listing path,
        /// switches off search, charts and price rechecks, and sets its own lossless weighting.
        /// </summary>
        private static TrackDatasourceConfig CreateDefaultWhatPeoplePlayStemsConfig()
        {
            // The base config's Name is overwritten here with "WhatPeoplePlayStems", which matches
            // the name used for loading.
            TrackDatasourceConfig retConfig = CreateDefaultWhatPeoplePlayConfig();
            retConfig.ConfigurationVersion = 3;
            retConfig.Name = "WhatPeoplePlayStems";
            retConfig.Label = "What People Play Stems";
            retConfig.Description = "Stem tracks from WhatPeoplePlay.com";
            retConfig.BaseDatasourceURLs = new List<string> { "https://www.whatpeopleplay.com/stems/null/id/all/order/releasedate/items/50/" };
            retConfig.CanSearch = false;
            retConfig.CanRecheckPrices = false;
            retConfig.CanGetCharts = false;
            // The weighting 3.29 replaces the inherited 1.99, while the charge type stays
            // Surcharge.
            retConfig.LosslessWeighting = 3.29;
            return retConfig;
        }
    }
}
