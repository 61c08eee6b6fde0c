/*
 * Reads tracks from an item search web service that returns XML. The constructor fills in the base
 * settings: the search URL template, genre map, cart URLs, currency and flags. GetTracksFromURL
 * signs a stored URL through RestRequestBuilder and fetches it. ExtractTrackDataFromResponse then
 * turns each item into a DLL_Track, attaches a price keyed by Name, and builds the next ItemPage
 * URL. GetAddTracksToCartURL reads those prices back later to list item ids for the cart.
 */
using System;
using System.Globalization;
using System.Xml;
using APICommon.Common;
using System.Collections.Generic;
using APICommon.TrackComparison;
using APICommon.TrackDatasourceConfig;

namespace Core
{
    public class TrackDatasourceAmazon : TrackDatasource 
	{
		
		/// <summary>
		/// Used in two places: it is written into BaseSearchURL as SubscriptionId, and it is passed
		/// with the secret key to RestRequestBuilder when GetTracksFromURL signs a request.
		/// </summary>
		private const string AwsAccessKeyId = "YOUR_AWS_ACCESS_KEY_ID";
		private const string AwsSecretAccessKey = "YOUR_AWS_SECRET_ACCESS_KEY";

            // Default constructor, can also be created by TrackDatasource class (different config).
        public TrackDatasourceAmazon()
		{
			// Note, with report api the genre are based on node nubmers not strings. Report API does not work.
			Genres = new Dictionary<string, string>() { 
				{"Disco", "624992011" },
				{"Drum & Bass", "624993011"},
				{"Electronica", "624994011"},
				{"Freestyle", "624995011"},
				{"House", "624997011"},
				{"Rap & Hip-Hop", "625117011"},
				{"Techno", "624998011"},
				{"Trance", "624999011"},
				{"Trip-Hop", "625000011"},
				{"Turntablists", "625001011"},
				{"World Dance", "625002011"} 
	    	};

	        // Manadatory
			AffiliateId = "YOUR_ASSOCIATE_TAG";
			BaseDatasourceURLs.Add("__GenreString__");
			// These URLs are built by concatenation, so AffiliateId must be assigned before this
			// line, and the same holds for AddToCartURL. BuildTrackSearchURL fills __TITLE__ with
			// the encoded keywords. Sort=-releasedate puts the newest items first, and the date
			// cut-off in ExtractTrackDataFromResponse depends on that order.
			BaseSearchURL = "http://webservices.amazon.com/onca/xml?Service=AWSECommerceService&Operation=ItemSearch&SubscriptionId=" + AwsAccessKeyId + "&AssociateTag=" + AffiliateId + "&Version=2011-08-01&SearchIndex=MP3Downloads&Condition=All&Keywords=__TITLE__&ResponseGroup=Images,ItemAttributes,OfferSummary&Availability=Available&Sort=-releasedate";
			IgnoreGenreWhenSearching = false;

			BaseDatasourceDomain = "http://www.amazon.com/MP3";

		    SetNameLabelAndDescription("AmazonMp3", "Amazon Mp3", "Tracks from Amazon Mp3 Download");
			// Quoted literals in a custom .NET date format are copied unchanged, so 5 March 2012
			// formats as 05%2f03%2f2012.
			DateFormat = "dd'%2f'MM'%2f'yyyy";
			PreviewUrlRequired = false;

			// Optional
			RelaxPreviewMediaRestrictions = true;

		    CartRequiresLogin = true;
			
			CartLoginURL = "https://www.amazon.com/ap/signin?"
				+ "_encoding=UTF8"
				+ "&openid.assoc_handle=usflex"
				+ "&openid.claimed_id=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select"
				+ "&openid.identity=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select"
				+ "&openid.mode=checkid_setup"
				+ "&openid.ns=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0"
				+ "&openid.ns.pape=http%3A%2F%2Fspecs.openid.net%2Fextensions%2Fpape%2F1.0"
				+ "&openid.pape.max_auth_age=0";

			ViewCartURL = "http://www.amazon.com/gp/cart/view.html/ref=gno_flyout_viewcart?ie=UTF8";


		    // The URL ends in an ampersand so that GetAddTracksToCartURL can append its numbered
		    // asin parameters directly.
		    AddToCartURL = "https://www.amazon.com/gp/dmusic/order/handle-buy-box-bm.html/?AssociateTag=" + AffiliateId + "&";

			CartIsMultiItemCapable = true;
			AddToCartInBrowser = true;

			CanGetLatest = false; // Not fetchable

			CanSearch = false;
			FindFriendly = true;

			TaxRate = 0;
			LosslessWeighting = 0;
			LosslessChargeType = APICommon.Common.LosslessChargeType.Absolute;

			CurrencyNeedsSettingOnSession = false;
			CurrencyDefinitionType = APICommon.Common.CurrencyDefinitionTypes.Fixed;
			FixedCurrencyCode = "USD";
		}

		public override string BuildFindItOnURL(DLL_Track trackToFind)
		{
			string url = "http://www.amazon.com/gp/search?ie=UTF8&camp=1789&creative=9325&index=digital-music&keywords=__LOOSETERM__&linkCode=ur2&tag=" + AffiliateId;

			string title = trackToFind.Title;
			// String.Replace is case sensitive, so each spelling of the suffix is removed
			// separately. The space before the suffix stays, so "Song (Original Mix)" becomes
			// "Song ".
			title = title.Replace("(Original Mix)", "");
			title = title.Replace("(original mix)", "");
			title = title.Replace("(Original mix)", "");
			title = title.Replace("(Original)", "");

			url = url.Replace("__TITLE__", StringHelper.URLEncode(title)).Trim();
			url = url.Replace("__ARTIST__", StringHelper.URLEncode(trackToFind.Artist)).Trim();

			// The loose term is the title, then a space, then the artist, and each part is added
			// only when it is not empty. Title "Song (Original Mix)" with artist "DJ X" gives
			// "Song  DJ X", with two spaces because of the leftover space.
			string looseTerm = "";

			if (!title.Equals("")) looseTerm += title;

			if (trackToFind.Artist != null && !trackToFind.Artist.Equals(""))
			{
				if (looseTerm.Length > 0) looseTerm += " ";
				looseTerm += trackToFind.Artist;
			}

			url = url.Replace("__LOOSETERM__", StringHelper.URLEncode(looseTerm)).Trim();

			return AddAffiliateTag(url);
		}

		public override TrackFetchResult GetTracksFromURL(string sourceUrl, bool ignoreGenre, bool isSearch)
		{
			LogWriter.Info("Getting [" + Name + "] track data from [" + sourceUrl + "]");

			// The URL is split into protocol, host, endpoint and parameters so that
			// RestRequestBuilder can sign the parameters for that host.
			URLStructure urlParts = Utils.GetStructureFromURL(sourceUrl);

			// convert url to signed request and fetch
			var requestBuilder = new RestRequestBuilder(urlParts.Protocol, urlParts.Host, urlParts.Endpoint, urlParts.Parameters, AwsAccessKeyId, AwsSecretAccessKey);
			String url = requestBuilder.GetSignedURL();

			string oResponseData = ContentFetcher.GetContent(url);
						
			// The unsigned sourceUrl is passed on, so the next-page URL is built from it, and that
			// URL is signed again when it is fetched.
			return ExtractTrackDataFromResponse(sourceUrl, oResponseData, ignoreGenre, isSearch);
		}

		public override string BuildTrackSearchURL(SearchCriteria searchCriteria, int page, bool useVoteUrl)
		{
			string searchTitle = searchCriteria.Title ?? "";
			searchTitle = searchTitle.Replace("(Original Mix)", "");
			searchTitle = searchTitle.Replace("(original mix)", "");
			searchTitle = searchTitle.Replace("(Original mix)", "");
			searchTitle = searchTitle.Replace("(Original)", "");

			// Keywords are artist, title and label in that order, each followed by a space when
			// present. Artist "A", title "B (Original)" and no label give "A B  ", which is
			// encoded as a whole. The Trim below acts on the finished URL, not on the keywords.
			String keywords = "";

			if (!string.IsNullOrEmpty(searchCriteria.Artist))
			{
				keywords += searchCriteria.Artist + " ";
			}
			if (!string.IsNullOrEmpty(searchTitle))
			{
				keywords += searchTitle + " ";
			}
			if (!string.IsNullOrEmpty(searchCriteria.Label))
			{
				keywords += searchCriteria.Label + " ";
			}

			return BaseSearchURL.Replace("__TITLE__", StringHelper.URLEncode(keywords)).Trim();
		}

		// Note! Amazon numbers their pages in the search URL, which is a departure from the standard (the standard was removed cause Beatport uses weird curosr numbers)
		public override TrackFetchResult ExtractTrackDataFromResponse(string sourceUrl, string oResponseData, bool ignoreGenre, bool isSearch)
		{
			// Setting XmlResolver to null keeps the parser from fetching external DTDs or
			// entities. The ns prefix is needed because the response elements are in the service
			// namespace, so unprefixed XPath would match none of them. A malformed response makes
			// LoadXml throw, and that is not caught here.
			var doc = new XmlDocument();
			doc.XmlResolver = null;
			var nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("ns", "http://webservices.amazon.com/AWSECommerceService/2011-08-01");

			doc.LoadXml(oResponseData);
			LogWriter.Debug("XML loaded");

			bool reachedTracksOutOfDateRange = false;
			string nextUrl = null;
			var tracks = new List<DLL_Track>();
			int tracksFound = 0;
			int itemTotalPages = 0;
			
			if (doc.DocumentElement != null)
			{
				try
				{
					// If TotalPages is missing or is not a number, itemTotalPages stays 0, so no
					// items are read and no next page is built.
					XmlNode totalPages = doc.DocumentElement.SelectSingleNode("/ns:ItemSearchResponse/ns:Items/ns:TotalPages", nsmgr);
					if (totalPages != null) Int32.TryParse(totalPages.InnerText, out itemTotalPages);
				}
				catch (Exception e)
				{
					LogWriter.Error("[" + Name + "] " + ErrorHandler.ExtractExceptionInfo(e));
				}
			}
			if (itemTotalPages > 0)
			{
				LogWriter.Debug("Getting track rows");

				if (doc.DocumentElement != null)
				{
					XmlNodeList trackList =  doc.SelectNodes("//ns:Item", nsmgr);
					if (trackList != null)
					{
						foreach (XmlNode row in trackList)
						{
							// When a stop is pending, the tracks gathered so far are still
							// returned, and a next-page URL can still be built.
							if (BackgroundJobManager.StopIsPending())
							{
								break;
							}
							LogWriter.Debug("TRACK ROW["+row+"]");

							try
							{
								// Artist
								string artist = "";
								XmlNode artistNode = row.SelectSingleNode("./ns:ItemAttributes/ns:Creator", nsmgr);
								if (artistNode != null)  artist = StringHelper.DecodeHTMLEntities(artistNode.InnerText).Trim();

								// Label
								string publishingLabel = "";
								XmlNode labelNode = row.SelectSingleNode("./ns:ItemAttributes/ns:Label", nsmgr);
								if (labelNode != null) publishingLabel = StringHelper.DecodeHTMLEntities(labelNode.InnerText).Trim();

								LogWriter.Debug("Extracted PublishingLabel [" + publishingLabel + "]");
								
								// Release Date
								DateTime releaseDate;
								XmlNode releaseDateNode = row.SelectSingleNode("./ns:ItemAttributes/ns:ReleaseDate", nsmgr);

								// Items with no release date, or one that fails to parse, are
								// skipped. The parse failure is logged only when an artist or
								// label was found.
								if (releaseDateNode != null)
								{
									try
									{
										releaseDate = DateTime.Parse(releaseDateNode.InnerText, CultureInfo.InvariantCulture);
									}
									catch (Exception e)
									{
										if (!artist.Equals("") || !publishingLabel.Equals(""))
										{
											LogWriter.Error("[" + Name + "] Failed extracting date from string [" + releaseDateNode.InnerText + "][" + ErrorHandler.ExtractExceptionInfo(e) + "]");
										}
										continue;
									}

									LogWriter.Debug("Extracted ReleaseDate [" + releaseDate + "]");
								}
								else
								{
									continue;
								}

								if (!isSearch)
								{
									// Outside a search, the first item older than the threshold
									// ends the page and prevents a next-page URL, because results
									// arrive newest first.
									if (releaseDate.Date < TrackReleaseDateStartThreshold.Date)
									{
										reachedTracksOutOfDateRange = true;
										LogWriter.Debug("Older track found, stopping fetch TrackRDate[" + releaseDate.Date + "] FromDate[" + TrackReleaseDateStartThreshold.Date + "] Artist[" + artist + "]");
										break;
									}
								}

								// Price
								PriceData price = new PriceData();
								// An item with no offer price keeps an empty PriceData. Otherwise
								// its ASIN is stored as CatNumber, and GetAddTracksToCartURL later
								// sends that as the cart item id.
								XmlNode priceNode = row.SelectSingleNode("./ns:OfferSummary/ns:LowestNewPrice/ns:FormattedPrice", nsmgr);
								if (priceNode != null)
								{
									price = ConvertRawPriceToCurrency(priceNode.InnerText);
									price.Format = "256 MP3";
									XmlNode catNumNode = row.SelectSingleNode("./ns:ASIN", nsmgr);
									if (catNumNode != null) price.CatNumber = catNumNode.InnerText;
								}
								LogWriter.Debug("Extracted Price [" + price + "]");

								// Cover
								string coverUrl = "";
								XmlNode coverNode = row.SelectSingleNode("./ns:LargeImage/ns:URL", nsmgr);
								if (coverNode != null) coverUrl = coverNode.InnerText;

								LogWriter.Debug("Extracted CoverURL [" + coverUrl + "]");

								// Genre
								var genre = new[] { "Unspecified" };
								XmlNode genreNode = row.SelectSingleNode("./ns:ItemAttributes/ns:Genre", nsmgr);
								if (genreNode != null) genre = new[] { genreNode.InnerText };

								LogWriter.Debug("Extracted Genre [" + genre[0] + "]");

								// MoreInfo
								string moreInfoUrl = "";
								XmlNode moreInfoNode = row.SelectSingleNode("./ns:DetailPageURL", nsmgr);
								if (moreInfoNode != null) moreInfoUrl = moreInfoNode.InnerText;

								LogWriter.Debug("Extracted MoreInfoURL [" + moreInfoUrl + "]");

								// Track Title
								XmlNode titleNode = row.SelectSingleNode("./ns:ItemAttributes/ns:Title", nsmgr);
								string title = "";

								if (titleNode != null) title = titleNode.InnerText.Trim();
								LogWriter.Debug("Extracted Title [" + title + "]");
								
								DLL_Track track = TrackComparisonManager.TransformRawTrackToStandardFormat(new DLL_Track(
									title,
									artist,
									"",
									publishingLabel,
									genre,
									releaseDate,
									"",
									coverUrl
								));
								
								// Keying the price and source by Name is how GetAddTracksToCartURL
								// finds this datasource's price among any others on the track.
								track.AddPrice(Name, price);
								track.AddSource(Name, moreInfoUrl);

								// Need to check for existence of artist/title, cause amazon has loads of tracks with missing meta info and a high change these were wrong matches
								if (IsEnoughTrackData(track))
								{
									tracks.Add(track);
									LogWriter.Debug("EXTRACTED " + track.DumpTrackData(true));
									tracksFound++;
								}
								else
								{
									LogWriter.Warn(string.Format("Insufficient extracted track data, Name[{0}] SourceURL[{1}] EXTRACTED: {2}", Name, sourceUrl, track.DumpTrackData(true)));
								}

							}
							catch (Exception e)
							{
								LogWriter.Error("[" + Name + "] "+ ErrorHandler.ExtractExceptionInfo(e));
							}
						}
					}
				}
			}

			URLStructure urlStructure = Utils.GetStructureFromURL(sourceUrl);
			// The current page is the ItemPage value in sourceUrl. A next URL is built only when
			// all of these hold: MaxPagesToFetchOnGetLatest is 0 or not exceeded, the date cut-off
			// was not reached, and the page is below both TotalPages and 10. Page 3 of 5 gives
			// ItemPage=4, while page 10 of 20 ends the fetch.
			int currentPage = urlStructure.GetCurrentPaginationPage("ItemPage");

			// We might have to stop fetching BEFORE hand
			if (this.MaxPagesToFetchOnGetLatest == 0 || currentPage <= this.MaxPagesToFetchOnGetLatest)
			{
				if (!reachedTracksOutOfDateRange && currentPage < itemTotalPages && currentPage < 10) // NOTE: 10 page max
				{
					urlStructure.UpdateParameter("ItemPage", (currentPage + 1).ToString(CultureInfo.InvariantCulture));
					nextUrl = urlStructure.GetUrl();
					LogWriter.Debug("Extracted NextPageURL [" + nextUrl + "]");
				}
			}
			
			return new TrackFetchResult(tracks, nextUrl, tracksFound);
		}

		internal override string GetAddTracksToCartURL(List<DLL_Track> tracks,  bool lossless)
		{
			var asinList = "";
			int tracksAdded = 0;

			// For each track, the price used is the last one whose Source equals Name and whose
			// Format passes Utils.TrackFormatMatches for the lossless flag. Tracks without such a
			// price are skipped and use no index, so two matched tracks with ids X and Y append
			// asin.0=X&asin.1=Y. An empty list leaves AddToCartURL as it is.
			foreach (DLL_Track t in tracks)
			{
				DLL_TrackPrice mainPrice = null;
				foreach (var trackPrice in t.Prices)
				{
					if (trackPrice.Source.Equals(Name) && Utils.TrackFormatMatches(trackPrice.Format, lossless))
					{
						mainPrice = trackPrice;
					}
				}
				if (mainPrice != null)
				{
					if (asinList.Length > 0) asinList += "&";
					asinList += "asin." + tracksAdded + "=" + mainPrice.CatNumber;
					tracksAdded ++;
				}
			}

            return AddAffiliateTag(AddToCartURL + asinList);
		}
	}
}
