/*
 * Keeps the registered track datasources together with the user's per-source settings, which it
 * loads through the DataAccessManager and pushes into each datasource whenever they are reloaded
 * or replaced. Callers look sources up by name, host or a track's source list to resolve previews,
 * prices, cover art and links, with generic behaviour when no registered source matches. For
 * fetching latest tracks it holds a cursor into the "get latest" sources. ChunksToFetch advances
 * the cursor, GetNextChunk fetches one page through the rate limiter and records the last fetch
 * time, and ResetAllCursors starts a new pass. Authentication errors from any source are re-raised
 * as this manager's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using APICommon.Common;
using Core.WebClientWrapper;
using log4net;

namespace Core
{
    /// <summary>
    /// Registry of the track datasources and the user's settings for them (suppressed genres,
    /// search/recheck use, last fetch times). It also walks the "get latest" chunks of every
    /// datasource in turn.
    /// </summary>
    public class DatasourceManager
    {
        private const string UseWhenSearchingKey = "UseWhenSearching";
        private const string UseWhenRecheckingPricesKey = "UseWhenRecheckingPrices";

        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<TrackDatasource> _datasources;
        private readonly DataAccessManager _dataAccessManager;
        private readonly IRateLimitManager _rateLimitManager;

        private SerializableDictionary<string, DateTime> _lastFetchTimes;
        private SerializableDictionary<string, SerializableDictionary<string, bool>> _supressedGenres;
        private SerializableDictionary<string, SerializableDictionary<string, bool>> _datasourceSettings;
        private int _defaultFetchDays;

        private int _datasourceCursor;
        private TrackDatasource _currentDatasource;

        public delegate void AuthenticationErrorEventHandler(string sourceLabel);
        public event AuthenticationErrorEventHandler AuthenticationError;

        public DatasourceManager(List<TrackDatasource> datasources, DataAccessManager dataAccessManager, DLL_Settings appSettings, IRateLimitManager rateLimitManager)
        {
            _datasources = datasources;
            _dataAccessManager = dataAccessManager;
            _rateLimitManager = rateLimitManager;
            // The cast truncates, so a timespan of 2.75 days gives 2 default fetch days.
            _defaultFetchDays = (int)appSettings.DefaultFetchTimespan.TotalDays;

            foreach (var datasource in _datasources)
            {
                // Each source's authentication errors are forwarded through
                // RaiseAuthenticationError, so subscribers to this manager hear about every
                // source.
                datasource.AuthenticationError += RaiseAuthenticationError;
                // Only sources whose configuration gives a positive per-minute limit get a SetRate
                // call.
                if (datasource.Configuration != null && datasource.Configuration.RequestRateLimitPerMinute > 0)
                {
                    _rateLimitManager.SetRate(datasource.GetName(), datasource.Configuration.RequestRateLimitPerMinute);
                }
            }

            // The genre and settings loads also fill in missing entries and initialise every
            // source, so the sources are ready once the constructor returns.
            ReloadLastFetchTimes();
            ReloadSupressedGenres();
            ReloadDatasourceSettings();
            LogWriter.Info("[" + _datasources.Count + "] datasources registered");
        }

        private void RaiseAuthenticationError(string sourceLabel)
        {
            // With no subscriber the error is dropped.
            AuthenticationError?.Invoke(sourceLabel);
        }

        #region Preview URLs

        /// <summary>
        /// A preview URL carrying the session marker can only be played once a session key is put in
        /// its place.
        /// </summary>
        public static bool UrlNeedsSession(string url)
        {
            return url != null && url.Contains(SessionManager.SessionKeyMarker);
        }

        public static string GetSessionPreviewUrl(string url)
        {
            // The session key is chosen by the URL's host, and every occurrence of the marker is
            // replaced; the URL must be absolute for the Uri to be built.
            var sessionKey = SessionManager.GetSessionKey(new Uri(url).Host);
            return url.Replace(SessionManager.SessionKeyMarker, sessionKey);
        }

        /// <summary>
        /// A preview URL that is missing or does not point at playable media has to be resolved
        /// through its datasource before it can be played.
        /// </summary>
        public static bool UrlNeedsResolving(string url)
        {
            return string.IsNullOrEmpty(url) || !StringHelper.MediaIsValidPreview(url);
        }

        public bool TrackPreviewUrlNeedsResolving(DLL_Track track)
        {
            return UrlNeedsResolving(track.GetPreviewURL());
        }

        public bool TrackPreviewUrlNeedsSession(DLL_Track track)
        {
            return UrlNeedsSession(track.GetPreviewURL());
        }

        public bool ResolveExtendedTrackData(DLL_Track track)
        {
            // Delegates to the first of the track's sources that is registered; a track with none
            // gives false.
            var datasource = GetDatasourceForTrack(track);
            return datasource != null && datasource.ResolveExtendedTrackData(track);
        }

        /// <summary>
        /// The datasource whose preview domain (or, failing that, base domain) serves the URL. When
        /// none does, the first registered source of the track is taken.
        /// </summary>
        public TrackDatasource GetDatasourceFromPreviewURL(string previewUrl, List<DLL_TrackSource> sources)
        {
            // Host is null for an empty or relative URL, and in that case only the track's sources
            // are tried.
            var host = GetHost(previewUrl);
            if (host != null)
            {
                foreach (var datasource in _datasources)
                {
                    var previewDomain = datasource.Configuration?.PreviewDomain;
                    if (HostMatchesDomain(host, string.IsNullOrEmpty(previewDomain) ? datasource.BaseDatasourceDomain : previewDomain))
                    {
                        return datasource;
                    }
                }
            }

            if (sources != null)
            {
                foreach (var source in sources)
                {
                    // Sources of the track that are not registered are skipped.
                    var datasource = GetRegisteredDatasourceByName(source.Source);
                    if (datasource != null)
                    {
                        return datasource;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Seconds of preview the source allows, 0 for no limit.
        /// </summary>
        public int GetMaxPreviewSizeFromPreviewURL(string previewUrl, TrackDatasource datasource)
        {
            // Passing no source list means an unrecognised host yields no datasource, and so 0.
            var previewDatasource = datasource ?? GetDatasourceFromPreviewURL(previewUrl, null);
            if (previewDatasource?.Configuration != null)
            {
                return previewDatasource.Configuration.MaxPreviewSeconds;
            }

            return 0;
        }

        public bool AtLeastOneDatasourceHasContentRights(DLL_Track track)
        {
            // Sources that are not registered, or that lack a configuration, never grant rights.
            foreach (var source in track.Sources)
            {
                var datasource = GetRegisteredDatasourceByName(source.Source);
                if (datasource?.Configuration != null && datasource.Configuration.HasOfflineContentRights)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Per-track work

        public string BuildSeeItOnURL(DLL_TrackSource trackSource)
        {
            var datasource = GetRegisteredDatasourceByName(trackSource.Source);
            // An unregistered source gets its stored URL back unchanged.
            return datasource != null ? datasource.BuildSeeItOnURL(trackSource.URL) : trackSource.URL;
        }

        public string DownloadCoverArt(DLL_Track track, string coverFilepath)
        {
            // Without a registered source the cover is fetched straight from the track's cover
            // URL.
            var datasource = GetDatasourceForTrack(track);
            return datasource != null
                ? datasource.DownloadTrackCoverArt(track, coverFilepath)
                : ContentFetcher.DownloadCoverArtFromURL(track.CoverURL, coverFilepath);
        }

        /// <summary>
        /// Every price of the track from a registered datasource, with its accurate price in the
        /// target currency, cheapest first.
        /// </summary>
        public List<KeyValuePair<DLL_TrackPrice, double>> GetOrderedAccuratePricesForTrack(DLL_Track track, bool lossless, string currencyCode)
        {
            var prices = new List<KeyValuePair<DLL_TrackPrice, double>>();
            foreach (var price in track.Prices)
            {
                // Prices from sources that are not registered are dropped from the result.
                var datasource = GetRegisteredDatasourceByName(price.Source);
                if (datasource != null)
                {
                    prices.Add(new KeyValuePair<DLL_TrackPrice, double>(price, datasource.BuildAccuratePrice(price, lossless, currencyCode)));
                }
            }

            // OrderBy is stable, so prices with the same accurate value keep their order from
            // track.Prices.
            return prices.OrderBy(pricePair => pricePair.Value).ToList();
        }

        /// <summary>
        /// The cheapest available price in the wanted format, or null. With purchasableOnly, only
        /// prices from sources that can sell the track count.
        /// </summary>
        public DLL_TrackPrice GetCheapestAccuratePrice(DLL_Track track, bool lossless, string currencyCode, bool purchasableOnly)
        {
            // The list is cheapest first, so the first price that passes every check is the
            // cheapest one that qualifies.
            foreach (var pricePair in GetOrderedAccuratePricesForTrack(track, lossless, currencyCode))
            {
                var price = pricePair.Key;
                // A price whose accurate value is 999999 or more is skipped, and a price with no
                // format is accepted for both lossy and lossless. The name lookup below cannot
                // return null, because the list only holds prices from registered sources.
                if (pricePair.Value < 999999
                    && (string.IsNullOrEmpty(price.Format) || Utils.TrackFormatMatches(price.Format, lossless, true))
                    && (!purchasableOnly || GetRegisteredDatasourceByName(price.Source).CanPurchase()))
                {
                    return price;
                }
            }

            return null;
        }

        #endregion

        #region Registry

        public List<TrackDatasource> GetAllRegisteredDatasources()
        {
            // The manager's own list is returned, so changes to it change the registry.
            return _datasources;
        }

        public List<TrackDatasource> GetRegisteredDatasourcesForGetLatest()
        {
            return _datasources.Where(d => d.CanGetLatest).ToList();
        }

        public List<TrackDatasource> GetRegisteredDatasourcesForGetCharts()
        {
            return _datasources.Where(d => d.Configuration != null && d.Configuration.CanGetCharts).ToList();
        }

        /// <summary>
        /// Chart capable sources with at least one active genre, limited to storeNames unless that is
        /// null.
        /// </summary>
        public List<TrackDatasource> GetActiveDatasourcesForGetCharts(List<string> storeNames)
        {
            return GetRegisteredDatasourcesForGetCharts()
                .Where(d => d.GetActiveGenres().Count > 0 && (storeNames == null || storeNames.Contains(d.GetName())))
                .ToList();
        }

        public List<TrackDatasource> GetRegisteredDatasourcesForSearching()
        {
            return _datasources.Where(d => d.UseForSearching()).ToList();
        }

        /// <summary>
        /// With onlyInUse, just the sources the user has left on for rechecking; otherwise every
        /// source able to recheck.
        /// </summary>
        public List<TrackDatasource> GetRegisteredDatasourcesForRecheckingPrices(bool onlyInUse)
        {
            return _datasources.Where(d => onlyInUse ? d.UseForRecheckingPrices() : d.CanRecheckPrices).ToList();
        }

        /// <summary>
        /// Sources used for rechecking prices that offer no latest tracks, so their prices only come
        /// from a recheck.
        /// </summary>
        public List<TrackDatasource> GetRegisteredDatasourcesWhichAreRecheckOnly(bool onlyInUse)
        {
            return GetRegisteredDatasourcesForRecheckingPrices(onlyInUse).Where(d => !d.CanGetLatest).ToList();
        }

        public TrackDatasource GetRegisteredDatasourceByName(string name)
        {
            // Names compare case-sensitively and the first registered match wins; an unknown or
            // null name gives null.
            return _datasources.FirstOrDefault(d => d.GetName().Equals(name));
        }

        /// <summary>
        /// Matches a host name such as "soundeo.com" against each base domain, ignoring a leading
        /// "www." or "api.".
        /// </summary>
        public TrackDatasource GetRegisteredDatasourceByDomain(string domain)
        {
            return _datasources.FirstOrDefault(d => HostMatchesDomain(StripHostPrefix(domain), d.BaseDatasourceDomain));
        }

        /// <summary>
        /// Labels of the "get latest" sources with at least one active genre.
        /// </summary>
        public List<string> GetAllSelectedDatasourceNames()
        {
            // Returns labels rather than the names used for lookup.
            return GetRegisteredDatasourcesForGetLatest().Where(d => d.GetActiveGenres().Count > 0).Select(d => d.GetLabel()).ToList();
        }

        /// <summary>
        /// The active genres of every "get latest" source, normalised, without repeats and sorted.
        /// </summary>
        public List<string> GetAllSelectedGenres()
        {
            var genres = new List<string>();
            foreach (var datasource in GetRegisteredDatasourcesForGetLatest())
            {
                foreach (var genre in datasource.GetActiveGenres())
                {
                    // Genres from different sources that normalise to the same key are listed
                    // once.
                    var normalisedGenre = GenreManager.GetNormalisedGenreKey(genre);
                    if (!genres.Contains(normalisedGenre))
                    {
                        genres.Add(normalisedGenre);
                    }
                }
            }

            genres.Sort();
            return genres;
        }

        public Dictionary<string, long> GetConfigurationVersionInformation()
        {
            var versions = new Dictionary<string, long>();
            foreach (var datasource in _datasources.Where(d => d.Configuration != null))
            {
                // Sources without a configuration are left out; if two share a name, the later
                // one's version is kept.
                versions[datasource.GetName()] = datasource.Configuration.ConfigurationVersion;
            }

            return versions;
        }

        public void SetGeoLocationOnDatasources(string geoLocationCountryCode)
        {
            foreach (var datasource in _datasources)
            {
                datasource.SetGeoLocation(geoLocationCountryCode);
            }
        }

        #endregion

        #region User settings

        public SerializableDictionary<string, SerializableDictionary<string, bool>> GetSupressedGenres()
        {
            // The returned dictionaries are the manager's own, so a caller's edits take effect but
            // are only written out by Persist.
            return _supressedGenres;
        }

        public SerializableDictionary<string, SerializableDictionary<string, bool>> GetDatasourceSettings()
        {
            return _datasourceSettings;
        }

        public DatasourceUserSettings GetDatasourceUserSettings()
        {
            return new DatasourceUserSettings
            {
                SuppressedGenres = _supressedGenres,
                DatasourceSettings = _datasourceSettings
            };
        }

        public void SetDatasourceUserSettings(DatasourceUserSettings datasourceUserSettings)
        {
            // A null part keeps the current dictionary; whichever dictionaries are then in place
            // are completed and pushed to every source. Nothing is saved until Persist.
            if (datasourceUserSettings.SuppressedGenres != null)
            {
                _supressedGenres = datasourceUserSettings.SuppressedGenres;
            }

            if (datasourceUserSettings.DatasourceSettings != null)
            {
                _datasourceSettings = datasourceUserSettings.DatasourceSettings;
            }

            ApplySupressedGenres();
            ApplyDatasourceSettings();
        }

        public SerializableDictionary<string, DateTime> GetLastFetchTimes()
        {
            return _lastFetchTimes;
        }

        public void SetLastFetchTimes(SerializableDictionary<string, DateTime> lastFetchTimes)
        {
            // The new times are kept in memory only; ClearLastFetchTime, ClearLastFetchTimes,
            // Persist and the end of a chunk in GetNextChunk are what save them.
            _lastFetchTimes = lastFetchTimes;
        }

        public void ClearLastFetchTime(string key)
        {
            // The remaining times are saved at once.
            _lastFetchTimes.Remove(key);
            _dataAccessManager.SaveLastFetchTimes(_lastFetchTimes);
        }

        public void ClearLastFetchTimes()
        {
            _lastFetchTimes.Clear();
            _dataAccessManager.SaveLastFetchTimes(_lastFetchTimes);
        }

        /// <summary>
        /// Days fetched back from now when a chunk has no last fetch time.
        /// </summary>
        public void SetDefaultFetchDays(int days)
        {
            // Only takes effect when GetNextChunk is called with daysFrom below 0 for a chunk that
            // has no stored fetch time.
            _defaultFetchDays = days;
        }

        public void ReloadLastFetchTimes()
        {
            // No apply step is needed, because GetNextChunk reads the times directly.
            _lastFetchTimes = _dataAccessManager.LoadLastFetchTimes();
        }

        public void ReloadSupressedGenres()
        {
            _supressedGenres = _dataAccessManager.LoadSupressedGenres();
            ApplySupressedGenres();
        }

        public void ReloadDatasourceSettings()
        {
            _datasourceSettings = _dataAccessManager.LoadDatasourceSettings();
            ApplyDatasourceSettings();
        }

        public void Persist()
        {
            _dataAccessManager.SaveLastFetchTimes(_lastFetchTimes);
            _dataAccessManager.SaveSupressedGenres(_supressedGenres);
            _dataAccessManager.SaveDatasourceSettings(_datasourceSettings);
        }

        /// <summary>
        /// Gives every source an entry for each of its genres (a genre not yet chosen is fetched),
        /// hands the states to the sources and rebuilds their endpoints.
        /// </summary>
        private void ApplySupressedGenres()
        {
            foreach (var datasource in _datasources)
            {
                if (!_supressedGenres.ContainsKey(datasource.GetName()))
                {
                    _supressedGenres[datasource.GetName()] = new SerializableDictionary<string, bool>();
                }

                var datasourceGenres = _supressedGenres[datasource.GetName()];
                foreach (var genre in datasource.GetAllGenres().Keys)
                {
                    if (!datasourceGenres.ContainsKey(genre))
                    {
                        // Genres a source newly offers start out unsuppressed. Stored states are
                        // kept as they are, and entries for genres a source no longer lists stay
                        // in the dictionary.
                        datasourceGenres[genre] = false;
                    }
                }

                // The states are set before Initialise. Because this runs on every reload and
                // settings change, each source is initialised again each time.
                datasource.SetSupressedGenres(datasourceGenres);
                datasource.Initialise();
            }
        }

        private void ApplyDatasourceSettings()
        {
            foreach (var datasource in _datasources)
            {
                if (!_datasourceSettings.ContainsKey(datasource.GetName()))
                {
                    _datasourceSettings[datasource.GetName()] = new SerializableDictionary<string, bool>();
                }

                var settings = _datasourceSettings[datasource.GetName()];
                if (!settings.ContainsKey(UseWhenSearchingKey))
                {
                    // Missing settings default to the source's capability, so a source that can
                    // search is used for searching until the user turns it off. A stored false
                    // stays false even if the source can search.
                    settings[UseWhenSearchingKey] = datasource.CanSearch;
                }

                if (!settings.ContainsKey(UseWhenRecheckingPricesKey))
                {
                    settings[UseWhenRecheckingPricesKey] = datasource.CanRecheckPrices;
                }

                datasource.SetUseWhenSearching(settings[UseWhenSearchingKey]);
                datasource.SetUseWhenRecheckingPrices(settings[UseWhenRecheckingPricesKey]);
            }
        }

        #endregion

        #region Get latest cursor

        /// <summary>
        /// Starts every "get latest" source again from its first chunk.
        /// </summary>
        public void ResetAllCursors()
        {
            foreach (var datasource in GetRegisteredDatasourcesForGetLatest())
            {
                datasource.ResetCursor();
            }

            // Clearing the current source makes GetCurrentDatasourceName return "" and the
            // current-source queries return false until the next GetNextChunk.
            _datasourceCursor = 0;
            _currentDatasource = null;
        }

        public int GetTotalDataChunks()
        {
            // Sources with every genre suppressed count no chunks. For example, sources with 3 and
            // 2 chunks, where the second has all its genres suppressed, give 3.
            return GetRegisteredDatasourcesForGetLatest().Where(d => d.GetUnsupressedGenres().Count > 0).Sum(d => d.GetTotalDataChunks());
        }

        /// <summary>
        /// Moves the cursor past sources with nothing left to fetch; true while a chunk remains.
        /// </summary>
        public bool ChunksToFetch()
        {
            var datasources = GetRegisteredDatasourcesForGetLatest();
            // The cursor only moves forward, and once it is past the end it stays there until
            // ResetAllCursors. It indexes the filtered list rebuilt on each call, so it is only
            // meaningful while the set of "get latest" sources stays the same.
            while (_datasourceCursor < datasources.Count && !datasources[_datasourceCursor].ChunksToFetch())
            {
                _datasourceCursor++;
            }

            return _datasourceCursor < datasources.Count;
        }

        /// <summary>
        /// Fetches the next page of the current chunk. daysFrom of -1 fetches back to the chunk's
        /// last fetch time (or the default fetch days when it has none). The chunk's fetch time is
        /// recorded once its last page has been fetched without errors, under the filter mode and
        /// chunk URL.
        /// </summary>
        public List<DLL_Track> GetNextChunk(FilterMode filterMode, int daysFrom)
        {
            if (!ChunksToFetch())
            {
                return new List<DLL_Track>();
            }

            // The cursor only moves inside ChunksToFetch, so a source stays current until it
            // reports no chunks left.
            _currentDatasource = GetRegisteredDatasourcesForGetLatest()[_datasourceCursor];

            // The key is the filter mode's name followed by the chunk URL. It is built before the
            // fetch, so the time is stored under the URL that was requested.
            var lastFetchKey = filterMode + _currentDatasource.GetCurrentChunkFetchURL();
            // The fetch time is taken before the request, so the next fetch from a stored time
            // starts before this request began; the windows overlap instead of leaving a gap.
            var fetchTime = DateTime.Now;
            DateTime fromDate;
            // For example, daysFrom 7 goes back a week and 0 starts from now. Any negative value
            // uses the stored time, or else the default days.
            if (daysFrom > -1)
            {
                fromDate = fetchTime.AddDays(-daysFrom);
            }
            else if (_lastFetchTimes.ContainsKey(lastFetchKey))
            {
                fromDate = _lastFetchTimes[lastFetchKey];
            }
            else
            {
                fromDate = fetchTime.AddDays(-_defaultFetchDays);
            }

            LogWriter.Info("Getting chunk from [" + _currentDatasource.GetName() + "] Key[" + lastFetchKey + "] From[" + fromDate + "]");

            // Each page first waits for the source's rate limit, and is recorded as a request
            // after it returns.
            _rateLimitManager.WaitForRateLimit(_currentDatasource.GetName());
            // The flag is cleared before the fetch, so only errors from this page decide whether
            // the fetch time is stored.
            _currentDatasource.ErrorsEncountered = false;
            var tracks = _currentDatasource.GetTrackDataChunk(fromDate, fetchTime);
            _rateLimitManager.RecordRequest(_currentDatasource.GetName());

            // While pages remain, or after an error, the old time is kept, so an interrupted chunk
            // is fetched again from its previous start.
            if (!_currentDatasource.GenreHasMore() && !_currentDatasource.ErrorsEncountered)
            {
                _lastFetchTimes[lastFetchKey] = fetchTime;
                _dataAccessManager.SaveLastFetchTimes(_lastFetchTimes);
            }

            return tracks;
        }

        public string GetCurrentDatasourceName()
        {
            return _currentDatasource != null ? _currentDatasource.GetName() : "";
        }

        public bool GenreHasMore()
        {
            // False before any chunk has been fetched since the last reset.
            return _currentDatasource != null && _currentDatasource.GenreHasMore();
        }

        public bool CurrentDatasourceRequiresFollow()
        {
            return _currentDatasource != null && _currentDatasource.FollowRequired();
        }

        public bool ResolveExtendedTrackDataUsingCurrentDatasource(DLL_Track track)
        {
            return _currentDatasource != null && _currentDatasource.ResolveExtendedTrackData(track);
        }

        #endregion

        private TrackDatasource GetDatasourceForTrack(DLL_Track track)
        {
            // The first of the track's sources that is registered wins, in the track's source
            // order.
            foreach (var source in track.Sources)
            {
                var datasource = GetRegisteredDatasourceByName(source.Source);
                if (datasource != null)
                {
                    return datasource;
                }
            }

            return null;
        }

        private static string GetHost(string url)
        {
            Uri uri;
            return !string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : null;
        }

        private static string StripHostPrefix(string host)
        {
            // Only one prefix is removed: the first one that matches.
            foreach (var prefix in new[] { "www.", "api." })
            {
                if (host.StartsWith(prefix))
                {
                    return host.Substring(prefix.Length);
                }
            }

            return host;
        }

        /// <summary>
        /// A domain may be a full URL ("https://soundeo.com") or a bare host name.
        /// </summary>
        private static bool HostMatchesDomain(string host, string domain)
        {
            if (string.IsNullOrEmpty(domain))
            {
                return false;
            }

            var domainHost = GetHost(domain) ?? domain.Trim('/');
            return StripHostPrefix(host).Equals(StripHostPrefix(domainHost), StringComparison.OrdinalIgnoreCase);
        }
    }
}
