/*
 * Scrapes track listings out of an HTML page, using paths from a per-datasource scrape
 * configuration, and turns each matching row into a standardized track with prices and a source
 * link. The configuration constructor copies settings onto inherited members, including the scrape
 * config that the overriding ExtractTrackDataFromResponse hands to the worker overload. The worker
 * walks each row and skips rows that lack a title, a parseable release date, a catalogue number or
 * a usable price. It also filters rows by genre and by the date window, then works out the next
 * page URL. Cover art marked "FETCH:" is resolved by loading a more-info page into
 * TrackMoreInfoDocument, and cart URLs are built by expanding the configured query string once per
 * track.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using log4net;
using Newtonsoft.Json.Linq;
using HtmlAgilityPack;
using APICommon.TrackComparison;
using APICommon.Common;
using APICommon;
using APICommon.TrackDatasourceConfig;

namespace Core
{
    public class TrackDatasourceHtml : TrackDatasource
    {
		/// <summary>
		/// Set only by the configuration constructor, so the parameterless constructor leaves it
		/// null; the override of ExtractTrackDataFromResponse and DownloadTrackCoverArt both
		/// dereference it.
		/// </summary>
		protected readonly TrackDataHtmlScrapeConfig HTMLScrapeConfig;
		/// <summary>
		/// Root node of the more-info page most recently parsed by CacheMoreInfoPageContent. It is
		/// reset to null for each row during extraction and read by
		/// GetValueFromMoreInfoHtmlNodeAttribute and by the cover-art lookup.
		/// </summary>
		protected HtmlNode TrackMoreInfoDocument;

		internal TrackDatasourceHtml() : base()
		{
		}

		/// <summary>
		/// Copies each setting from the configuration onto the base members, one for one.
		/// </summary>
		internal TrackDatasourceHtml(TrackDatasourceConfig configuration) : base()
		{
			this.Configuration = configuration;
			this.Genres = configuration.AvailableGenres;
			this.BaseDatasourceURLs.AddRange(configuration.BaseDatasourceURLs);
			this.BaseSearchURL = configuration.BaseSearchURL;
			this.IgnoreGenreWhenSearching = configuration.IgnoreGenreWhenSearching;
			this.BaseDatasourceDomain = configuration.BaseDatasourceDomain;
			this.SetNameLabelAndDescription(configuration.Name, configuration.Label, configuration.Description);
			this.RelaxPreviewMediaRestrictions = configuration.RelaxPreviewMediaRestrictions;
			this.DateFormat = configuration.DateFormat;
			this.TaxRate = configuration.TaxRate;
			this.LosslessWeighting = configuration.LosslessWeighting;
			this.LosslessChargeType = configuration.LosslessChargeType;
			this.CurrencyNeedsSettingOnSession = configuration.CurrencyNeedsSettingOnSession;
			this.CurrencyDefinitionType = configuration.CurrencyDefinitionType;
			this.CartRequiresLogin = configuration.CartRequiresLogin;
			this.CartLoggedInString = configuration.CartLoggedInString;
			this.CartIsMultiItemCapable = configuration.CartIsMultiItemCapable;
			this.CartLoginURL = configuration.CartLoginURL;
			this.ViewCartURL = configuration.ViewCartURL;
			this.AddToCartURL = configuration.AddToCartURL;
			this.AddToCartIsPost = configuration.AddToCartIsPost;
			this.CartPostContentType = configuration.CartPostContentType;
			this.AddToCartCustomHeaders = configuration.AddToCartCustomHeaders;
			this.AddToCartInBrowser = configuration.AddToCartInBrowser;
			this.AddToCartClientAccepts = configuration.AddToCartClientAccepts;
			this.AddToCartReferer = configuration.AddToCartReferer;
			this.SupressStampingViewCartURL = configuration.SupressStampingViewCartURL;
			this.AddToCartSuppressAffiliateTag = configuration.AddToCartSuppressAffiliateTag;
			this.HTMLScrapeConfig = configuration.HtmlScrapeConfig;
			this.AffiliateId = configuration.AffiliateId;
			this.AffiliateTag = configuration.AffiliateTag;
			this.UseAffiliateTag = configuration.UseAffiliateTag;
			this.FixedCurrencyCode = configuration.FixedCurrencyCode;
			this.UseDifferentURLsPerGenre = configuration.UseDifferentURLsPerGenre;
			this.CanSearch = configuration.CanSearch;
			this.CanRecheckPrices = configuration.CanRecheckPrices;
			this.CanGetLatest = configuration.CanGetLatest;
			this.FindFriendly = configuration.FindFriendly;
			this.MaxSearchPagesToFetch = configuration.MaxSearchPagesToFetch;
			this.UserAgent = configuration.UserAgent;
			this.FollowRequiredForExtraData = configuration.FollowRequiredForExtraData;
			// An empty or null configured agent leaves the fetcher's existing user agent
			// untouched.
			if (!string.IsNullOrEmpty(configuration.UserAgent))
			{
				this.ContentFetcher.SetUserAgent(configuration.UserAgent);
			}
		}

        /// <summary>
        /// Delegates to the worker overload with the scrape config stored at construction.
        /// </summary>
        public override TrackFetchResult ExtractTrackDataFromResponse(
			string sourceUrl, 
			string oResponseData, 
			bool ignoreGenre, 
			bool isSearch)
        {
			return this.ExtractTrackDataFromResponse(
				this.HTMLScrapeConfig, 
				sourceUrl, 
				oResponseData, 
				ignoreGenre, 
				isSearch);
		}

		/// <summary>
		/// Shared state is written here: CurrentRawPageSource and CurrentUrl are set first, and
		/// CurrentTrackNumber and TracksThisBatch are updated as rows are processed. The returned
		/// result carries only the tracks that passed every check, plus the next page URL and their
		/// count.
		/// </summary>
		public TrackFetchResult ExtractTrackDataFromResponse(
			TrackDataHtmlScrapeConfig scrapeConfig, 
			string sourceUrl, 
			string oResponseData, 
			bool ignoreGenre, 
			bool isSearch)
		{
			CurrentRawPageSource = oResponseData;
			CurrentUrl = sourceUrl;

			// Load HTML in to HTMLAgility parser.
			HtmlDocument htmlDoc = new HtmlDocument();
			htmlDoc.LoadHtml(oResponseData);
			LogWriter.Debug("HTML loaded");

			// olderTrackFound tells BuildNextPageURL that the date window has been passed.
			// tracksCount counts only tracks actually added to the list, not rows seen.
			bool olderTrackFound = false;
			List<DLL_Track> extractedTrackList = new List<DLL_Track>();
			int tracksCount = 0;

			// clear cache for current page
			GetFromUrlCache.Clear();

			// grab the rows from the results table
			LogWriter.Debug("Getting track items");
			// An empty RootTracksElementXPath selects ".", so the whole document becomes the
			// single row.
			HtmlNodeCollection foundHtml = htmlDoc.DocumentNode.SelectNodes(
				string.IsNullOrEmpty(scrapeConfig.RootTracksElementXPath) ? "." : scrapeConfig.RootTracksElementXPath);

			// HtmlAgilityPack's SelectNodes returns null rather than an empty collection when
			// nothing matches.
			if (foundHtml != null)
			{
				List<string> activeGenres = GetActiveGenres();
				LogWriter.Debug(string.Format("Track items extracted [{0}]", foundHtml.Count));

				CurrentTrackNumber = 0;
				TracksThisBatch = foundHtml.Count;

				// iterate through results
				foreach (HtmlNode node in foundHtml)
				{
					// Cancelling stops the row loop, but the tracks extracted so far are still
					// returned and a next page URL is still computed.
					if (BackgroundJobManager.StopIsPending())
					{
						LogWriter.Warn("Name[" + Name + "] Background job cancel is pending so cancelled extraction");
						break;
					}

					// update track counter
					CurrentTrackNumber = CurrentTrackNumber + 1;
					LogWriter.Debug(string.Format("Extracting track number [{0}]", CurrentTrackNumber));

					if (BackgroundJobManager.StopIsPending())
					{
						break;
					}

					// Per-row resets, so that a more-info page or cached values from the previous
					// row are never read for this one.
					TrackMoreInfoDocument = null;
					TrackDataCache.Clear();

					string moreInfoUrl = GetValueFromConfiguredPath(node, scrapeConfig.MoreInfoUrl, "MoreInfo");
					LogWriter.Debug("moreInfoUrl[" + moreInfoUrl + "]");


					IsCompilation = false;
					// work out whether this track is part of a compilation
					if (scrapeConfig.VariousArtistsIdentifier != null)
					{
						// A missing node becomes "", so the row is not a compilation. The text is
						// trimmed and lower-cased, so "  Various Artists " matches.
						string artistsTextFromNode = GetValueFromConfiguredPath(node, scrapeConfig.VariousArtistsIdentifier, "VariousArtistsIdentifier") ?? "";
						if (artistsTextFromNode.Trim().ToLower().Equals("various artists") || 
							artistsTextFromNode.Trim().ToLower().Equals("various") || 
							artistsTextFromNode.Trim().ToLower().Equals("v/a"))
						{
							IsCompilation = true;
						}
					}
					LogWriter.Debug(string.Format("IsCompilation[{0}]", IsCompilation));

					string trackTitle = GetValueFromConfiguredPath(node, scrapeConfig.Title, "Title");
					LogWriter.Debug("trackTitle[" + trackTitle + "]");

					// Get the mix/track title
					string trackMixname = GetValueFromConfiguredPath(node, scrapeConfig.MixName, "MixName");
					LogWriter.Debug("trackMixname[" + trackMixname + "]");

					// A title is required, and the mix name is appended in parentheses when
					// present, e.g. "Track" with "Extended Mix" gives "Track (Extended Mix)".
					if (!String.IsNullOrEmpty(trackTitle))
					{
						if (!string.IsNullOrEmpty(trackMixname))
						{
							// append mixname to title
							trackTitle = trackTitle + " (" + trackMixname + ")";
						}
					}
					else
					{
						LogWriter.Warn("[" + Name + "] Failed extracting Title");
						continue;
					}

					// artist
					string trackArtist = GetValueFromConfiguredPath(node, scrapeConfig.Artist, "Artist");
					LogWriter.Debug("trackArtist[" + trackArtist + "]");

					// remixer
					string trackRemixer = GetValueFromConfiguredPath(node, scrapeConfig.Remixer, "Remixer");
					LogWriter.Debug("trackRemixer[" + trackRemixer + "]");

					// label
					string trackPublishingLabel = GetValueFromConfiguredPath(node, scrapeConfig.PublishingLabel, "Label");
					LogWriter.Debug("trackPublishingLabel[" + trackPublishingLabel + "]");

					// fromRelease
					string releaseTitle = GetValueFromConfiguredPath(node, scrapeConfig.FromReleaseTitle, "ReleaseTitle");
					LogWriter.Debug("releaseTitle[" + releaseTitle + "]");

					// grab the genre for this track from the current genre when configured,
					// otherwise from the track row markup
					string[] tmpGenre = new string[] {};
					string currentGenre = GetCurrentGenre();
					// Rows take the current genre only when configured to and when one is set;
					// otherwise genres come from the row markup.
					if (Configuration.GetGenreFromCurrent && !string.IsNullOrEmpty(currentGenre))
					{
						tmpGenre = new string[] { currentGenre };
						if (LogWriter.IsDebugEnabled)
						{
							LogWriter.Debug("Built genres from Current[" + currentGenre + "] Genres[" + CommonHelper.StringArrayToString(tmpGenre, ",") + "]");
						}
					}
					else
					{
						string rawGenres = GetValueFromConfiguredPath(node, scrapeConfig.Genres, "Genre");
						if (!string.IsNullOrEmpty(rawGenres))
						{
							// Split on commas without trimming, so "House, Techno" yields "House"
							// and " Techno".
							tmpGenre = rawGenres.Split(',');
						}
						if (LogWriter.IsDebugEnabled)
						{
							LogWriter.Debug("Built genres from configured path rawGenres[" + rawGenres + "] Genres[" + CommonHelper.StringArrayToString(tmpGenre, ",") + "]");
						}
					}

					string[] genres = tmpGenre;

					// An empty genre list bypasses the filter entirely.
					if (genres.Length > 0)
					{
						// Filtering applies when genre is not ignored, or during a search when the
						// datasource does not ignore genre for searches. With ignoreGenre true,
						// isSearch true and IgnoreGenreWhenSearching false, the filter still runs.
						if (!ignoreGenre || (!IgnoreGenreWhenSearching && isSearch))
						{
							bool genreMatch = StringHelper.AnyStringMatchesInArrays(genres, activeGenres.ToArray());
							if (!genreMatch)
							{
								// we don't want this track as it doesn't match the genre we're looking for, so skip it
								LogWriter.Debug(string.Format("None of the Genres[{0}] are Active[{1}] so stopped extraction", genres, activeGenres));
								continue;
							}
						}
					}

					// this will just try to map to configured answers
					if (Configuration.ValidateGenres)
					{
						// Validation may map genres to configured values and may leave the array
						// empty, which the fallback below handles.
						genres = this.ValidateGenres(genres);
						LogWriter.Debug("Validated Genres [" + CommonHelper.StringArrayToString(genres, ",") + "]");
					}

					// if the above left us with nothing then fall back
					if (genres.Length == 0)
					{
						genres = !string.IsNullOrEmpty(Configuration.FallbackGenre) ?
							new string[] { Configuration.FallbackGenre } : new string[] { "Unspecified" };
						LogWriter.Debug("No genres so fell back to Genres[" + CommonHelper.StringArrayToString(genres, ",") + "]");
					}


					// release date
					string rawReleaseDate = GetValueFromConfiguredPath(node, scrapeConfig.ReleaseDate, "ReleaseDate");
					// A format set on the ReleaseDate element overrides the datasource-wide
					// DateFormat; with neither set, format-free parsing is used.
					string releaseDateFormatToUse = DateFormat;
					// if one has been defined in releaseDate element then use that
					if (!string.IsNullOrEmpty(scrapeConfig.ReleaseDate.DateFormat))
					{
						releaseDateFormatToUse = scrapeConfig.ReleaseDate.DateFormat;
					}
					DateTime trackReleaseDate = !string.IsNullOrEmpty(releaseDateFormatToUse) ?
						StringHelper.ConvertStringToDateUsingFormat(rawReleaseDate, releaseDateFormatToUse) :
						StringHelper.ConvertStringToDate(rawReleaseDate);

					// DateTime.MinValue is treated as a parse failure, and the row is skipped.
					if (trackReleaseDate.Equals(DateTime.MinValue))
					{
						LogWriter.Warn("[" + Name + "] Failed parsing extracted ReleaseDate [" + rawReleaseDate + "] into DateTime object");
						continue;
					}

					// in cases where we have just month and year then we need to pick a specific date
					if (!string.IsNullOrEmpty(releaseDateFormatToUse) && releaseDateFormatToUse.Equals("MMMM yyyy") && trackReleaseDate > DateTime.MinValue)
					{
						trackReleaseDate = new DateTime(trackReleaseDate.Year, trackReleaseDate.Month,
							Math.Min(DateTime.Now.Day, DateTime.DaysInMonth(trackReleaseDate.Year, trackReleaseDate.Month)));
					}

					// Rows dated after today are skipped, but extraction continues with later
					// rows.
					if (Configuration.StopWhenReleaseDateInFuture && trackReleaseDate.Date > DateTime.Today)
					{
						LogWriter.Debug(
							string.Format("Release date in the future, TrackRDate[{0}] Today[{1}] Artist[{2}], stopping data extraction for this track", 
							trackReleaseDate.Date, DateTime.Today, trackArtist));
						// this one is too futuristic for our needs so skip it
						continue;
					}

					// detect older tracks and halt extraction when
					// we're heading back beyond our realization threshold
					if (!isSearch && trackReleaseDate.Date < this.TrackReleaseDateStartThreshold.Date)
					{
						olderTrackFound = true;
						LogWriter.Debug(
							string.Format("Older track found, TrackRDate[{0}] FromDate[{1}] Artist[{2}], stopping data extraction for this track", 
							trackReleaseDate.Date, TrackReleaseDateStartThreshold.Date, trackArtist));
						continue;
					}

					string currentCatVal = GetValueFromConfiguredPath(node, scrapeConfig.CatalogueNumber, "CatNumber");
					LogWriter.Debug("catNumber[" + currentCatVal + "]");
					// Only null skips the row; an empty catalogue number is accepted.
					if (currentCatVal == null)
					{
						LogWriter.Error("[" + Name + "] Failed extracting CatNumber for track Title[" + trackTitle + "] Artist[" + trackArtist + "]");
						continue;
					}

					// preview URL
					string previewUrl = GetValueFromConfiguredPath(node, scrapeConfig.PreviewUrl, "PreviewURL");
					LogWriter.Debug("previewUrl[" + previewUrl + "]");

					// bpm
					// bpm may not exist in a specific datasource
					int bpm = 0;
					if (scrapeConfig.Bpm != null)
					{
						try
						{
							string bpmString = GetValueFromConfiguredPath(node, scrapeConfig.Bpm, "BPM");
							if (!string.IsNullOrEmpty(bpmString))
							{
								bpm = int.Parse(bpmString);
							}
						}
						catch (Exception e)
						{
							LogWriter.Error("[" + Name + "] Failed extracting BPM", e);
						}
					}
					LogWriter.Debug(string.Format("bpm[{0}]", bpm));


					// An exception while reading or converting the price leaves priceData null, so
					// the row is skipped below. A price of exactly zero is kept.
					string price = "";
					PriceData priceData = null;
					// extract price string
					try
					{
						price = GetValueFromConfiguredPath(node, scrapeConfig.Price, "Price");
						priceData = this.ConvertRawPriceToCurrency(price);
					}
					catch (Exception e)
					{
						LogWriter.Error("[" + Name + "] Failed extracting Price", e);
					}

					if (priceData == null || priceData.Price < 0.0)
					{
						if (priceData == null)
						{
							LogWriter.Warn("No price data extracted from RawPriceString[" + price + "] Price[NULL]");
						}
						else
						{
							LogWriter.Warn(string.Format("No price data extracted from RawPriceString[{0}] Price[{1}]", price, priceData.Price));
						}
						// can't do anything with this entry so skip to next one
						continue;
					}

					// Each PriceData returned here is attached under this datasource's Name
					// further down.
					List<PriceData> prices = this.CreateFormats(priceData, currentCatVal);

					// cover URL
					string coverUrl = GetValueFromConfiguredPath(node, scrapeConfig.CoverUrl, "CoverUrl");
					LogWriter.Debug("coverUrl[" + coverUrl + "]");


					// add new DLLTrack to results array.
					DLL_Track extractedTrack = APICommon.TrackComparison.TrackComparisonManager.TransformRawTrackToStandardFormat(
						new DLL_Track(
							trackTitle,
							trackArtist,
							trackRemixer,
							trackPublishingLabel,
							genres,
							trackReleaseDate,
							previewUrl,
							coverUrl
						));

					// The release title is set after construction because the constructor used
					// here takes no such argument.
					extractedTrack.FromReleaseTitle = releaseTitle;

					foreach (PriceData priceDatum in prices)
					{
						extractedTrack.AddPrice(Name, priceDatum);
					}

					// The more-info URL, possibly null, is recorded as this datasource's source
					// link for the track.
					extractedTrack.AddSource(Name, moreInfoUrl);

					extractedTrack.Bpm = bpm;
					// Tracks that fail IsEnoughTrackData are logged but neither returned nor
					// counted.
					if (this.IsEnoughTrackData(extractedTrack))
					{
						extractedTrackList.Add(extractedTrack);
						LogWriter.Debug("EXTRACTED " + extractedTrack.DumpTrackData(true));
						tracksCount++;
					}
					else 
					{
						LogWriter.Warn("Insufficient extracted track data, Name[" + Name + "] SourceURL[" + sourceUrl + "] EXTRACTED: " + extractedTrack.DumpTrackData(true));
					}
				}
			}
			else 
			{
				LogWriter.Debug("No Relevant Rows Extracted from HTML");
			}

			// extract next results page link from html
			string nextPage = GetValueFromConfiguredPath(htmlDoc.DocumentNode, scrapeConfig.NextPageUrl, "NextPage");
			// Searches use the configured search page limit; latest-track fetches use
			// MaxPagesToFetchOnGetLatest.
			int maxPagesToFetch = this.MaxPagesToFetchOnGetLatest;
			if (isSearch)
			{
				maxPagesToFetch = this.Configuration.MaxSearchPagesToFetch;
			}
			string nextPageUrl = this.BuildNextPageURL(sourceUrl, nextPage, olderTrackFound, tracksCount, maxPagesToFetch);

			return new TrackFetchResult(extractedTrackList, nextPageUrl, tracksCount);
        }

		/// <summary>
		/// Fetches the page and replaces TrackMoreInfoDocument with its parsed root, so later
		/// lookups read only the most recently fetched page.
		/// </summary>
		private void CacheMoreInfoPageContent(string moreInfoUrl)
		{
			string moreInfoPageContent = this.ContentFetcher.GetContent(moreInfoUrl);
			// parse the More Info page content
			HtmlDocument htmlDoc = new HtmlDocument();
			htmlDoc.LoadHtml(moreInfoPageContent);
			this.TrackMoreInfoDocument = htmlDoc.DocumentNode;
		}

		/// <summary>
		/// Evaluates against whatever more-info page was cached last; after the per-row reset, that
		/// is null until CacheMoreInfoPageContent runs again.
		/// </summary>
		public string GetValueFromMoreInfoHtmlNodeAttribute(string xPath, string attributeName, string dataTypeName)
		{
			return base
				.GetValueFromHtmlNodeAttribute(TrackMoreInfoDocument, xPath, attributeName, dataTypeName);
		}

		/// <summary>
		/// A cover URL containing "FETCH:" is a marker, not a real address. The marker is removed
		/// to get the more-info URL, that page is fetched, and the CoverUrl element's
		/// PostScrapeAction path is evaluated against it. The result overwrites track.CoverURL, so
		/// the track keeps the resolved address.
		/// </summary>
		public override string DownloadTrackCoverArt(APICommon.Common.DLL_Track track, string targetPath)
		{
			if (track.CoverURL.Contains("FETCH:"))
			{
				string moreInfoUrl = track.CoverURL.Replace("FETCH:", "");
				this.CacheMoreInfoPageContent(moreInfoUrl);
				// work out cover URL
				track.CoverURL = GetValueFromConfiguredPath(
					TrackMoreInfoDocument, 
					this.HTMLScrapeConfig.CoverUrl.PostScrapeAction, 
					"CoverURLFetch");
			}
			return Core.ContentFetcher.DownloadCoverArtFromURL(track.CoverURL, targetPath);
		}

		/// <summary>
		/// For multi-item carts, every query key of AddToCartURL is repeated once per track as
		/// key[i]=value, with placeholders filled from that track's first price.
		/// "?id=__CATNO__&amp;f=__FORMAT__" with two tracks gives
		/// "id[0]=C1&amp;f[0]=mp3&amp;id[1]=C2&amp;f[1]=wav". Each track therefore needs at least
		/// one price.
		/// </summary>
		internal override string GetAddTracksToCartURL(
			List<DLL_Track> tracks,
			bool lossless)
		{
			string addToCartUrl;
			if (this.CartIsMultiItemCapable)
			{
				// build up final URL
				URLStructure cartStructure = Utils.GetStructureFromURL(this.AddToCartURL);

				NameValueCollection qsCollection = Utils.ParseQueryString(cartStructure.GetQueryString(), true);
				string addToCartQueryString = "";
				for (int i=0; i<tracks.Count; i++)
				{
					// iterate qsCollection up to number of tracks
					foreach (string qsKey in qsCollection.AllKeys)
					{
						string qsValue = qsCollection[qsKey];
						// insert placeholders
						qsValue = qsValue.Replace("__CATNO__", tracks[i].Prices[0].CatNumber);
						qsValue = qsValue.Replace("__FORMAT__", tracks[i].Prices[0].Format);

						if (!string.IsNullOrEmpty(addToCartQueryString))
						{
							addToCartQueryString = addToCartQueryString + "&";
						}
						addToCartQueryString = addToCartQueryString + qsKey + "[" + i.ToString() + "]=" + qsValue;
					}
				}
				addToCartUrl = cartStructure.GetBaseUrl() + "?" + addToCartQueryString;
			}
			else
			{
				// Single-item carts use the configured URL exactly as it stands.
				addToCartUrl = this.AddToCartURL;
			}

			// When suppression is configured, the URL is returned without an affiliate tag;
			// otherwise AddAffiliateTag is applied.
			if (this.AddToCartSuppressAffiliateTag)
			{
				return addToCartUrl;
			}

			return this.AddAffiliateTag(addToCartUrl);
		}
    }
}
