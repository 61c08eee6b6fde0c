/*
 * Adds a search-only track datasource backed by the iTunes Search API. The constructor fills
 * base-class settings: a search URL template, a fixed USD currency, shopping-cart use and no
 * fetching of latest tracks. BuildTrackSearchURL fills the template's tokens from the search
 * criteria. ExtractTrackDataFromResponse parses the JSON reply into AppleiTunesFetchResult and
 * turns each usable result into a DLL_Track with its price and store link.
 */
using System;
using System.Collections.Generic;

using System.Json;
using System.Web;

using System.Globalization;

using APICommon;
using APICommon.Common;
using APICommon.TrackComparison;

namespace Core
{
	public class TrackDatasourceiTunes : TrackDatasource
    {
		public TrackDatasourceiTunes()
        {
            this.Genres = new Dictionary<string, string>();

            this.BaseDatasourceURLs.Add("__GenreString__");

            // Each search replaces the __SEARCHTERM__ and __ATTRIBUTE__ tokens; the query asks for
            // up to 1000 music tracks sorted by recency.
            this.BaseSearchURL = "https://itunes.apple.com/search?term=__SEARCHTERM__&country=US&media=music&entity=musicTrack&attribute=__ATTRIBUTE__&limit=1000&lang=en_us&explicit=Yes&sort=recent&at="
                + AffiliateId;

            this.IgnoreGenreWhenSearching = false;

            this.BaseDatasourceDomain = "http://itunes.apple.com";
            this.SetNameLabelAndDescription("iTunes", "iTunes", "Tracks from Apple iTunes");
            
            // The quoted '%2f' is emitted literally, so a date is formatted as day%2fmonth%2fyear,
            // the URL-encoded form of day/month/year.
            this.DateFormat = "dd'%2f'MM'%2f'yyyy";

            this.PreviewUrlRequired = false;
            this.RelaxPreviewMediaRestrictions = true;

            this.AffiliateId = "YOUR_AFFILIATE_ID";    // From user profile on itunes...
            this.AffiliateTag = "at";
            this.UseAffiliateTag = true;

            this.CanGetLatest = false;
            this.CanSearch = true;
            this.FindFriendly = false;

            this.CanUseShoppingCart = true;

            this.ViewCartURL = "www.itunes.com";

            this.AddToCartURL = "www.itunes.com";

            this.TaxRate = 0.0d;

            this.LosslessWeighting = 0d;
            this.LosslessChargeType = LosslessChargeType.Unavailable;

            this.CurrencyNeedsSettingOnSession = false;

            this.CurrencyDefinitionType = CurrencyDefinitionTypes.Fixed;
            this.FixedCurrencyCode = "USD";
		}

		/// <summary>
		/// Picks one search field in priority order: the artist with attribute artistTerm, else the
		/// title with songTerm, else the label with an empty attribute; when none is set the term
		/// is empty too. For example, no artist and the title "Song (Original Mix)" give the term
		/// "Song " URL-encoded, with attribute songTerm.
		/// </summary>
		public override string BuildTrackSearchURL(SearchCriteria searchCriteria, int page, bool useVoteUrl)
        {
			// remove "(Original Mix)" to improve results
			string title = searchCriteria.Title ?? "";
			// Removal is case-sensitive, so only these exact spellings are dropped, and the
			// surrounding spaces remain.
			title = title.Replace("(Original Mix)", "");
			title = title.Replace("(original mix)", "");
			title = title.Replace("(Original mix)", "");
			title = title.Replace("(Original)", "");

            string searchTerm = "";
            string attribute = "";
            if (!String.IsNullOrEmpty(searchCriteria.Artist))
            {
                searchTerm += searchCriteria.Artist;
                attribute = "artistTerm";
            }
            else if (!String.IsNullOrEmpty(title))
            {
                searchTerm += title;
                attribute = "songTerm";
            }
            else if (!String.IsNullOrEmpty(searchCriteria.Label))
            {
                searchTerm += searchCriteria.Label;
            }

            // Trim applies to the whole URL, so the encoded term keeps any trailing space left
            // from the title.
            return BaseSearchURL.Replace("__SEARCHTERM__", StringHelper.URLEncode(searchTerm)).Replace("__ATTRIBUTE__", attribute).Trim();
		}

		/// <summary>
		/// Converts the parsed results, in order, into DLL_Track objects priced in the datasource
		/// currency and linked to their store page. rawTrackCount counts results that passed the
		/// date checks, including ones later dropped for lacking a price or enough data. The
		/// TrackFetchResult gets null as its second argument.
		/// </summary>
		public override TrackFetchResult ExtractTrackDataFromResponse(string sourceUrl,
		                                                              string oResponseData,
		                                                              bool ignoreGenre,
		                                                              bool isSearch)
		{
			AppleiTunesFetchResult itunesFetchResult = JSONHelper.ParseITunesJSON(oResponseData);
			List<DLL_Track> tracksFound = new List<DLL_Track>();
            int rawTrackCount = 0;
			foreach (AppleiTunesTrackData trackData in itunesFetchResult.results)
			{
				DateTime releaseDate;
				try
				{
					// A result whose date cannot be parsed is logged and skipped, and the
					// remaining results are still processed.
					releaseDate = DateTime.Parse(trackData.releaseDate, CultureInfo.InvariantCulture);
				}
				catch (Exception ex)
				{
					LogWriter.Warn(ex.ExtractExceptionInfo("[" + Name + "] Failed parsing date from [" + trackData.releaseDate + "] for track [" + trackData.artistName + "][" + trackData.trackCensoredName + "]"));
					continue;
				}

				// Outside searches, the loop stops at the first result older than
				// TrackReleaseDateStartThreshold rather than skipping it, so no later results are
				// examined.
				if (!isSearch && (releaseDate.Date < TrackReleaseDateStartThreshold.Date))
				{
					LogWriter.Debug("Older track found, stopping fetch TrackRDate[" + releaseDate.Date + "] FromDate[" + TrackReleaseDateStartThreshold.Date + "] Artist[" + trackData.artistName + "]");
					break;
				}

				List<string> trackGenres = new List<string> { trackData.primaryGenreName };

                rawTrackCount++;

                {
                    // The track price is preferred; an empty one falls back to the collection
                    // price, and a null fallback drops the result.
                    string rawPrice = trackData.trackPrice;

                    if (String.IsNullOrEmpty(rawPrice))
                    {
                        rawPrice = trackData.collectionPrice;
                    }

                    if (rawPrice != null)
                    {
                        // Deal with currency
                        PriceData trackPrice = ConvertRawPriceToCurrency(rawPrice);
                        trackPrice.CatNumber = trackData.trackId;
                        trackPrice.Format = "320 MP3";

                        LogWriter.Debug("DEBUG TrackPrice[" + trackPrice.CurrencyIndicator + "][" + trackPrice.Price + "]");
                        
                        // The label is fixed to "NOLABEL" and the third field is left empty;
                        // TrackComparisonManager brings the raw track to the standard form before
                        // the price and source are attached.
                        DLL_Track track = TrackComparisonManager.TransformRawTrackToStandardFormat(new DLL_Track(trackData.trackCensoredName.Trim(),
                                                                                                   trackData.artistName.Trim(),
                                                                                                   "",
                                                                                                   "NOLABEL",
                                                                                                   trackGenres.ToArray(),
                                                                                                   releaseDate,
                                                                                                   trackData.previewUrl,
                                                                                                   trackData.artworkUrl100));

                        track.AddPrice(this.Name, trackPrice);
                        track.AddSource(this.Name, trackData.trackViewUrl);

                        // Only tracks that pass the base class's IsEnoughTrackData check are
                        // returned; the others are logged as warnings.
                        if (this.IsEnoughTrackData(track))
                        {
                            tracksFound.Add(track);

                            LogWriter.Debug("EXTRACTED " + track.DumpTrackData(true));
                        }
                        else
                        {
                            LogWriter.Warn(String.Format("Insufficient extracted track data, Name[{0}] SourceURL[{1}] EXTRACTED: {2}", Name, sourceUrl, track.DumpTrackData(true)));
                        }
                    }
                }
			}

			return new TrackFetchResult(tracksFound, null, rawTrackCount);
		}

    }

    /// <summary>
    /// Object form of the JSON reply, filled by JSONHelper.ParseITunesJSON; results starts as an
    /// empty list.
    /// </summary>
    public class AppleiTunesFetchResult
    {
        public int resultCount;
        public List<AppleiTunesTrackData> results = new List<AppleiTunesTrackData>();

        public AppleiTunesFetchResult()
        {
        }
    }

    /// <summary>
    /// One result from the JSON reply; prices stay strings until ConvertRawPriceToCurrency converts
    /// them, and releaseDate is parsed with the invariant culture.
    /// </summary>
    public class AppleiTunesTrackData
    {
        public string trackId;
        public string artistName;
        public string trackCensoredName;
        public string primaryGenreName;

        public string trackViewUrl;
        public string previewUrl;
        public string artworkUrl100;
        public string artworkUrl30;
        public string releaseDate;

        public string trackPrice;
        public string collectionPrice;
        public string currency;

        public AppleiTunesTrackData()
        {
        }
    }
}
