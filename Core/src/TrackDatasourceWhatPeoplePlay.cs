/*
 * Turns one datasource's listing pages into tracks with MP3 and WAV prices, and decides whether
 * another page should be fetched. ExtractTrackDataFromResponse walks the listing items with XPath
 * and filters them by genre and release date. It then reads a catalogue number from each play link
 * and calls ResolveExtendedTrackData to fetch JSON describing the release's individual tracks.
 * SearchTrackData drives paging by POSTing search parameters through GetTracksFromSearchURL,
 * keeping loose matches until no further page is reported, a stop is pending, or ten pages have
 * been read. SearchRecheckPricesTrackData reuses that search to return one exact match.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using HtmlAgilityPack;
using log4net;
using Newtonsoft.Json;
using System.Collections.Specialized;
using APICommon;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using APICommon.TrackComparison;

namespace Core
{
    /// <summary>
    /// Endpoints, domain, tokens and thresholds come from the inherited configuration; this type
    /// adds the page and JSON parsing.
    /// </summary>
    public class TrackDatasourceWhatPeoplePlay : TrackDatasourceWithConfig
    {
        #region "Constructors"

        internal TrackDatasourceWhatPeoplePlay(TrackDatasourceConfig config) : base(config) { }
        #endregion

        /// <summary>
        /// Returns null when no price matches or the match has no catalogue number. When several
        /// prices match, the last one in track.Prices wins, because trackPrice is overwritten on
        /// each match.
        /// </summary>
        internal override string GetAddTrackToCartURL(DLL_Track track, bool lossless)
        {
            DLL_TrackPrice trackPrice = null;
            foreach (DLL_TrackPrice price in track.Prices)
            {
                // Prices that other datasources added to the same track are ignored.
                if (!price.Source.Equals(Name))
                    continue;
                
                // Lossless requests accept only "WAV"; other requests accept any non-WAV format.
                if ((price.Format.Equals("WAV") && lossless) || (!price.Format.Equals("WAV") && !lossless))
                    trackPrice = price;
            }

            if (trackPrice != null && !string.IsNullOrEmpty(trackPrice.CatNumber))
            {
                // For WAV prices the catalogue number is the "w"-prefixed id built during
                // extraction, so it differs from the MP3 id.
                string addURL = this.AddToCartURL.Replace("__CATNO__", trackPrice.CatNumber);
                addURL = ReplaceFormatToken(addURL, lossless);
                return AddAffiliateTag(addURL);
            }
            return null;
        }

        /// <summary>
        /// Returns the kept tracks, a next-page URL or null, and noOfRawTracks. That count includes
        /// items dropped for having no kept genre, plus every release track read from JSON, and it
        /// gates paging.
        /// </summary>
        public override TrackFetchResult ExtractTrackDataFromResponse(string sourceUrl, string oResponseData, bool ignoreGenre, bool isSearch)
        {
            var htmlDoc = new HtmlAgilityPack.HtmlDocument();
            htmlDoc.LoadHtml(oResponseData);

            LogWriter.Debug("HTML loaded");

            var tracksFound = new List<DLL_Track>();
            // Set once an item older than the start threshold is seen; it suppresses the next-page
            // URL.
            bool foundOlderTrack = false;
            var noOfRawTracks = 0;

            // XPath @class= compares the whole attribute string, so both values must match
            // exactly, including the trailing space in the first.
            var nodepath = @".//div[@class='listItem ' or @class='listItem listItem_bgCol']";

            HtmlNodeCollection tableData = htmlDoc.DocumentNode.SelectNodes(nodepath);

            // SelectNodes gives null when nothing matches, for example on the "<error />" body. No
            // tracks are then found, the count stays 0, and no next page is offered.
            if (tableData != null)
            {

                foreach (HtmlNode node in tableData)
                {
                    // Tracks gathered before a stop request are still returned.
                    if (BackgroundJobManager.StopIsPending())
                        break;

                    string sTrackURL = GetAttributeValue(node, "./div[@class='col_2']/div/p/a", "href");
                    if (sTrackURL != null)
                        sTrackURL = BaseDatasourceDomain + sTrackURL;

                    // The second and third anchors of the text block give the release title and
                    // label; either is null if absent.
                    var sFromReleaseTitle = GetHtmlNodeValue(node, "./div[@class='col_1']/div[@class='col_1_topDiv']/div[@class='text']/a[2]");
                    var sLabelName = GetHtmlNodeValue(node, "./div[@class='col_1']/div[@class='col_1_topDiv']/div[@class='text']/a[3]");
                    
                    // Genres list
                    var lstGenres = new List<string>();
                    // Split pieces are not trimmed, so each must appear in ActiveGenres exactly as
                    // split.
                    string sNodeValue = GetHtmlNodeValue(node, "./div[@class='headline']/div[@class='headline_3']") ?? "Unspecified";

                    foreach (string sGenre in sNodeValue.Split(','))
                    {
                        // Searches on URLs that are not chart bases keep every genre; all other
                        // fetches keep only active genres.
                        if (isSearch && !Configuration.BaseChartURLs.Contains(sourceUrl))
                        {
                            lstGenres.Add(sGenre);
                        }
                        else
                        {
                            if (ActiveGenres.Contains(sGenre))
                                lstGenres.Add(sGenre);
                        }
                    }

                    // Such items still count as raw, so a page holding only filtered genres still
                    // leads to the next page.
                    if (lstGenres.Count == 0)
                    {
                        noOfRawTracks++;
                        continue;
                    }
                    
                    // Date
                    DateTime dReleaseDate;
                    var sDateValue = GetHtmlNodeValue(node, "./div[@class='headline']/div[@class='headline_1']");
                    if (sDateValue != null)
                    {
                        // Only the first 10 characters, such as "25-12-2015", are parsed. A
                        // shorter date string is parsed as it is.
                        if (sDateValue.Length > 10)
                            sDateValue = sDateValue.Substring(0, 10);
                        // A null format from Utils falls back to "dd-MM-yyyy". A parse failure or
                        // a missing date skips the item without counting it.
                        var sDateFormat = Utils.GetFormatFromDateString(sDateValue, "-") ?? "dd-MM-yyyy";
                        try
                        {
                            dReleaseDate = DateTime.ParseExact(sDateValue, sDateFormat, CultureInfo.InvariantCulture);
                            LogWriter.Debug("RDate[" + dReleaseDate + "]");
                        }
                        catch (Exception)
                        {
                            LogWriter.Warn("[" + Name + "] Failed parsing release date from [" + sDateValue + "] using format [" + sDateFormat + "], Jumping to next");
                            continue;
                        }
                    } else
                    {
                        LogWriter.Debug("Jumping to next");
                        continue;
                    }

                    // Applies only outside searches. The first item dated before the threshold
                    // ends the whole page, so later items on it are not read. Only dates are
                    // compared; times are ignored.
                    if (!isSearch && dReleaseDate.Date < TrackReleaseDateStartThreshold.Date)
                    {
                        foundOlderTrack = true;
                        LogWriter.Debug("Older track found, stopping fetch TrackRDate[" + dReleaseDate.Date + "] FromDate[" + TrackReleaseDateStartThreshold.Date + "]");
                        break;
                    }

                    LogWriter.Debug("Extracting CoverURL");
                    string sCoverURL = GetAttributeValue(node, "./div[@class='col_1']/div[@class='col_1_topDiv']/div[@class='img']/a/img", "src");
                    if (sCoverURL != null)
                        sCoverURL = BaseDatasourceDomain + sCoverURL.Replace("/medium/", "/large/");
                    LogWriter.Debug("CoverURL[" + sCoverURL + "]");
                    
                    // Base Catalogue Number
                    string htmlPlayAttr = "href";
                    // On chart pages the id sits in href, as in javascript:playRelease(123); on
                    // other search pages it sits in onclick, as in playRelease('123'). Both
                    // wrappers and the quotes are stripped, leaving 123.
                    string formatString = "javascript:playRelease(";
                    string formatStringEnd = ");";

                    if (isSearch && !Configuration.BaseChartURLs.Contains(sourceUrl))
                    {
                        htmlPlayAttr = "onclick";
                        formatString = "playRelease('";
                        formatStringEnd = "');";
                    }

                    var sCatNumber = GetAttributeValue(node, "./div[@class='foot']/div[@class='playaddalltoplayer']/a[1]", htmlPlayAttr);
                    // GetAttributeValue returns null when the anchor or attribute is missing, so
                    // the item is skipped in that case.
                    if (sCatNumber != null)
                        sCatNumber = sCatNumber.Replace(formatString, "").Replace(formatStringEnd, "").Replace("'", "");
                    // Anything StringHelper.StringIsNumber rejects skips the item uncounted.
                    if (sCatNumber == null || !StringHelper.StringIsNumber(sCatNumber))
                    {
                        LogWriter.Warn("Failed to extract catalogue number");
                        continue;
                    }

                    // Each listing item costs one extra request. A null result skips the item
                    // without counting it.
                    var releaseData = ResolveExtendedTrackData(sCatNumber);
                    if (releaseData == null)
                        continue;

                    // Every track of the release becomes its own DLL_Track, sharing the release's
                    // genres, date, label, cover and source URL.
                    foreach (WPPReleaseTrack releaseTrack in releaseData.releaselist)
                    {
                        var sArtist = releaseTrack.name.Trim();
                        var sTitle = releaseTrack.title.Trim();
                        var iBpm = releaseTrack.bpm;
                        // The preview is the domain, then the JSON path, then ".mp3".
                        var sPreviewURL = BaseDatasourceDomain + releaseTrack.path + ".mp3";

                        LogWriter.Debug("PreviewURL[" + sPreviewURL + "]");
                        
                        var prices = new List<PriceData>();

                        LogWriter.DebugFormat("RawPrice[{0}]", releaseTrack.price);

                        // Default MP3
                        PriceData mp3PriceData = ConvertRawPriceToCurrency("€" + releaseTrack.price);
                        mp3PriceData.Format = "320 MP3";
                        // The MP3 id is track_id; the WAV copy below prefixes "w", so "12345"
                        // becomes "w12345" for the cart URL.
                        mp3PriceData.CatNumber = releaseTrack.track_id;
                        prices.Add(mp3PriceData);

                        // WAV
                        var wavPriceData = new PriceData(mp3PriceData)
                        {
                            Format = "WAV",
                            Price = AddLosslessWeighting(mp3PriceData.Price, mp3PriceData.CurrencyCode),
                            CatNumber = "w" + mp3PriceData.CatNumber
                        };
                        prices.Add(wavPriceData);

                        // Counted before the data check, so rejected tracks still keep paging
                        // alive.
                        noOfRawTracks++;

                        // The track is normalised before prices and the source are attached. The
                        // empty third argument leaves that field blank.
                        var track = TrackComparisonManager.TransformRawTrackToStandardFormat(new DLL_Track(sTitle, sArtist, "", sLabelName, lstGenres.ToArray(),
                        dReleaseDate, sPreviewURL, sCoverURL));

                        foreach (var trackPrice in prices)
                        {
                            track.AddPrice(this.Name, trackPrice);
                        }

                        track.AddSource(Name, sTrackURL);
                        track.FromReleaseTitle = sFromReleaseTitle;
                        track.Bpm = iBpm;

                        // Tracks failing IsEnoughTrackData are logged and dropped.
                        if (IsEnoughTrackData(track))
                        {
                            tracksFound.Add(track);
                            LogWriter.Debug("EXTRACTED " + track.DumpTrackData());
                        }
                        else
                            LogWriter.Warn(string.Format("Insufficient extracted track data, Name[{0}] SourceURL[{1}] EXTRACTED: {2}", Name, sourceUrl, track.DumpTrackData()));
                    }
                }
            }
            else
                LogWriter.Debug("Missing Info Cells or basic track data");

            string nextPageURL = null;
            LogWriter.Debug("More pages? OlderTrackFound[" + foundOlderTrack + "] noOfRawTracks[" + noOfRawTracks + "]");
            // A next page is offered only if no older track appeared and at least one raw item was
            // counted. An empty or fully unparsable page therefore ends paging.
            if (!foundOlderTrack)
            {
                if (noOfRawTracks > 0)
                    nextPageURL = GetNextPageUrl(sourceUrl, isSearch);
            }

            return new TrackFetchResult(tracksFound, nextPageURL, noOfRawTracks);
        }

        /// <summary>
        /// Fetches and deserialises a release's track list. Any exception during fetch or parsing
        /// is logged and turned into null, so one bad release never aborts the page.
        /// </summary>
        protected WPPData ResolveExtendedTrackData(string catNumber)
        {
            try
            {
                var wppDataStorePage = string.Format("https://www.whatpeopleplay.com/player/getJsonReleaseList/{0}/a/idrn8054", catNumber);
                LogWriter.DebugFormat("Resolving trackdata from [{0}]", wppDataStorePage);

                string jsonData = ContentFetcher.GetContent(wppDataStorePage);
                LogWriter.DebugFormat("RawJSON Length[{0}]", jsonData.Length);

                WPPData releaseData = JSONHelper.ParseAndCastJson<WPPData>(jsonData);
                LogWriter.DebugFormat("JSON loaded Tracks[{0}]", releaseData.releaselist.Count);

                return releaseData;
            }
            catch (Exception ex)
            {
                LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(ex));
            }
            LogWriter.Error("[" + Name + "] No extended track data could be resolved");
            return null;
        }

        /// <summary>
        /// The token is "page" for listings and "showall" for searches. Example: ".../page/3"
        /// parses 3 and returns ".../page/4". Without the token, "page/2" is appended with no
        /// separator added. An unparsable tail such as "page/3/x" leaves the page at 1 and yields
        /// "page/2".
        /// </summary>
        public string GetNextPageUrl(string sourceUrl, bool isSearch)
        {
            var currentPage = 1;
            var pageToken = isSearch ? "showall" : "page";

            // This takes the first occurrence of the token anywhere in the URL.
            var tokenIndex = sourceUrl.IndexOf(pageToken, StringComparison.Ordinal);
            if (tokenIndex > -1)
            {
                var pagePart = sourceUrl.Substring(tokenIndex);
                int parsedPage;
                // The number is whatever follows the first "/" after the token. With no "/",
                // IndexOf gives -1, so the whole tail is parsed and fails.
                if (int.TryParse(pagePart.Substring(pagePart.IndexOf("/", StringComparison.Ordinal) + 1), out parsedPage))
                    currentPage = parsedPage;
            }

            LogWriter.Debug("Building next page link, current page [" + currentPage + "]");
            currentPage++;

            string sNextPageURL;
            if (tokenIndex == -1)
                sNextPageURL = sourceUrl + pageToken + "/" + currentPage;
            else
                sNextPageURL = sourceUrl.Substring(0, tokenIndex) + pageToken + "/" + currentPage;

            return sNextPageURL;
        }

        /// <summary>
        /// PreSessionActions and the currency setting run once, before any page. Pages are
        /// requested as 1 to 10.
        /// </summary>
        public override List<DLL_Track> SearchTrackData(SearchCriteria searchCriteria)
        {
            var trackDatam = new List<DLL_Track>();

            // Extract tracks from first chart search page
            var iterate = true;
            var iPageNo = 0;

            PreSessionActions();

            if (CurrencyNeedsSettingOnSession) // inherited
                SetCurrencyOnSession();

            LogWriter.Debug("Searching trackdata from [" + Name + "]..");

            while (iterate && !BackgroundJobManager.StopIsPending() && iPageNo < 10)
            {
                var searchUrl = BuildTrackSearchURL(searchCriteria, iPageNo + 1, false);
                var parameters = BuildTrackSearchParameters(searchCriteria);

                TrackFetchResult fetchResult;
                try
                {
                    // A ContentFetchException is logged here and rethrown, aborting the whole
                    // search. Other fetch failures are absorbed inside GetTracksFromSearchURL.
                    fetchResult = GetTracksFromSearchURL(searchUrl, parameters, IgnoreGenreWhenSearching, true);
                }
                catch (ContentFetchException cfe)
                {
                    LogWriter.Error(ErrorHandler.ExtractExceptionInfo(cfe, GetName() + " Failed extracting tracks from URL during Search"));
                    throw;
                }

                // A null result leaves iterate unchanged, so the loop moves on until the ten-page
                // cap. The next-page URL itself is not used here, because each page URL is rebuilt
                // from iPageNo.
                if (fetchResult != null)
                    iterate = fetchResult.IsAnotherPageToFetch();

                iPageNo += 1;

                if (fetchResult != null)
                {
                    LogWriter.Debug("Page " + iPageNo + " - " + fetchResult.GetTracksFound().Count + " tracks found on page");

                    // Is Track or Artist or Label present in search criteria
                    foreach (var track in fetchResult.GetTracksFound())
                    {
                        // Only tracks accepted by LooseMatches are kept; the rest of the page is
                        // discarded.
                        if (searchCriteria.LooseMatches(track))
                        {
                            LogWriter.Info("Track matched Title[" + track.Title + "] Artist[" + track.Artist + "] PriceData[" + track.Prices[0].Currency + "][" + track.Prices[0].Price + "]");
                            trackDatam.Add(track);
                        }
                    }
                }
            }

            LogWriter.Info("[" + trackDatam.Count + "] tracks matched");
            return trackDatam;
        }

        /// <summary>
        /// Returns the first search result that CompareTracks accepts against the wanted track, or
        /// null if none does. The search is built from the wanted track's title only.
        /// </summary>
        public override DLL_Track SearchRecheckPricesTrackData(DLL_Track trackToFind, bool useVoteUrl)
        {
            var tracksFound = SearchTrackData(new SearchCriteria("", trackToFind.Title));

            foreach (var track in tracksFound)
            {
                if (TrackComparisonManager.CompareTracks(track, trackToFind, false))
                {
                    LogWriter.Info("Track EXACT matched Title[" + track.Title + "] Artist[" + track.Artist + "] PriceData[" + track.Prices[0].Currency + "][" + track.Prices[0].Price + "]");
                    return track;
                }
            }

            LogWriter.Info("No EXACT tracks matched");
            return null;
        }

        /// <summary>
        /// Page 1 keeps the base URL; later pages append "/n", so page 3 gives base + "/3".
        /// </summary>
        public override string BuildTrackSearchURL(SearchCriteria searchCriteria, int page, bool useVoteUrl)
        {
            var url = base.BuildTrackSearchURL(searchCriteria, page, useVoteUrl);

            if (page > 1)
                url += "/" + page;

            return url;
        }

        /**
         * Build the search parameters that should be sent to the search URL via POST
         */
        private NameValueCollection BuildTrackSearchParameters(SearchCriteria searchCriteria)
        {
            // Starts from a copy of the fixed parameters.
            var parameters = new NameValueCollection
            {
                FixedSearchParameters
            };

            if (!string.IsNullOrEmpty(searchCriteria.Title))
            {
                // WPP doesn't really handle original versions well (includes remixes by same author)
                var searchTitle = searchCriteria.Title;
                // Only these four exact casings are removed; Trim then drops the space left before
                // the bracket.
                searchTitle = searchTitle.Replace("(Original Mix)", "");
                searchTitle = searchTitle.Replace("(original mix)", "");
                searchTitle = searchTitle.Replace("(Original mix)", "");
                searchTitle = searchTitle.Replace("(Original)", "");
                // Title, artist and label are all added under one "search" key. For example, "Song
                // (Original Mix)" and artist "X" give search = "Song", "X".
                parameters.Add("search", searchTitle.Trim());
            }

            if (!string.IsNullOrEmpty(searchCriteria.Artist))
            {
                parameters.Add("search", searchCriteria.Artist.Trim());
            }

            if (!string.IsNullOrEmpty(searchCriteria.Label))
            {
                parameters.Add("search", searchCriteria.Label.Trim());
            }

            return parameters;
        }

        /// <summary>
        /// A ContentFetchException is rethrown. Any other exception sets ErrorsEncountered and
        /// parses "&lt;error /&gt;", which yields no tracks and no next page.
        /// </summary>
        public TrackFetchResult GetTracksFromSearchURL(string searchUrl, NameValueCollection searchParameters, bool ignoreGenre, bool isSearch)
        {
            LogWriter.Info("Getting search track data from [" + Name + "] [" + searchUrl + "]");

            string responseData;
            try
            {
                responseData = ContentFetcher.PostContent(searchUrl, searchParameters);
            }
            catch (ContentFetchException cfe)
            {
                LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(cfe));
                throw;
            }
            catch (Exception ex)
            {
                LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(ex));

                ErrorsEncountered = true;
                responseData = "<error />";
            }

            // A connection error raised during the fetch flags errors even when content came back.
            if (ContentFetcher.ConnectErrorRaised)
                ErrorsEncountered = true;

            return ExtractTrackDataFromResponse(searchUrl, responseData, ignoreGenre, isSearch);
        }

        /// <summary>
        /// Returns the trimmed, entity-decoded inner text of the first node matching xpath relative
        /// to track. Returns null when nothing matches or extraction throws, and the exception is
        /// logged.
        /// </summary>
        protected string GetHtmlNodeValue(HtmlNode track, string xpath)
        {
            if (track.SelectSingleNode(xpath) != null)
            {
                try
                {
                    string sValue = StringHelper.DecodeHTMLEntities(track.SelectSingleNode(xpath).InnerText).Trim();
                    LogWriter.Debug("Returning [" + sValue + "]");
                    return sValue;
                }
                catch (Exception ex)
                {
                    LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(ex, "Failed extracting [" + xpath + "]"));
                }
            }

            return null;
        }

        /// <summary>
        /// Same as GetHtmlNodeValue, but reads the named attribute; null when the node or attribute
        /// is missing.
        /// </summary>
        protected string GetAttributeValue(HtmlNode track, string xpath, string attributeKey)
        {
            if (track.SelectSingleNode(xpath) != null)
            {
                try
                {
                    HtmlAttribute attr = track.SelectSingleNode(xpath).Attributes[attributeKey];
                    if (attr != null)
                    {
                        string sValue = StringHelper.DecodeHTMLEntities(attr.Value).Trim();
                        LogWriter.Debug("Returning [" + sValue + "]");
                        return sValue;
                    }
                }
                catch (Exception ex)
                {
                    LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(ex, "Failed extracting [" + xpath + "]"));
                }
            }

            return null;
        }
    }
}
