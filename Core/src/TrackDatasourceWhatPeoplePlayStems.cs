/*
 * Turns a listing page of stem releases into tracks and builds cart URLs for them.
 * ExtractTrackDataFromResponse selects the listing rows and filters each by genre and release
 * date. It then pulls a numeric catalogue reference from the row's play link and passes it to
 * ResolveExtendedTrackData. Each entry in the returned releaselist becomes its own track, carrying
 * a lossy and a lossless stem price. Outside search, scanning stops at the first row older than
 * TrackReleaseDateStartThreshold, and a next page is only requested when no older row was met and
 * at least one raw row was counted. GetAddTrackToCartURL later picks one of this source's prices
 * by format and puts its catalogue number into AddToCartURL.
 */
#region Using Directives

using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Globalization;
using APICommon;

#endregion

namespace Core
{
    /// <summary>
    /// Handles WhatPeoplePlaySEction
    /// </summary>
    public class TrackDatasourceWhatPeoplePlayStems : TrackDatasourceWhatPeoplePlay
    {

        /// <summary>
        /// Configured Constructor
        /// </summary>
        internal TrackDatasourceWhatPeoplePlayStems(TrackDatasourceConfig config)
            : base(config)
        {

        }

        /// <summary>
        /// Gets the Add To Cart Url To use ot add a track 
        /// </summary>
        /// <remarks>
        /// Should be overridden for site specific implementation
        /// </remarks>
        /// <param name="track">DLL_Track</param>
        /// <returns>string</returns>
        internal override string GetAddTrackToCartURL(
            DLL_Track track,
            bool lossless)
        {
            // The loop does not break, so when several prices match, the last one in track.Prices
            // is used.
            DLL_TrackPrice existingPrice = null;

            foreach (DLL_TrackPrice price in track.Prices)
            {
                if (price.Source.Equals(Name))
                {
                    // Uses the non-short-circuit & on bools. A "stem-lossless" price matches only
                    // when lossless is requested; any other format, such as "stem-lossy", matches
                    // only when it is not. Example: lossless=false with format "stem-lossy" gives
                    // (false & false) || (true & true), which is true.
                    if ((price.Format.Equals("stem-lossless") & lossless) ||
                        (!price.Format.Equals("stem-lossless") & !lossless))
                    {
                        existingPrice = price;
                    }
                }
            }

            // Returns null when no price from this source matches the format, or when the matching
            // price has no catalogue number.
            if (existingPrice != null && !String.IsNullOrEmpty(existingPrice.CatNumber))
            {
                // Lossless prices are stored with catalogue number "w" + track_id during
                // extraction, so a lossless cart URL carries that prefix in place of __CATNO__.
                string cartUrl = AddToCartURL.Replace("__CATNO__", existingPrice.CatNumber);

                cartUrl = ReplaceFormatToken(cartUrl, lossless);

                return AddAffiliateTag(cartUrl);
            }
            return null;
        }

        /// <summary>
        /// Extracts Track Data to a list of Tracks found
        /// </summary>
        /// <param name="sourceUrl">When the original request was issued</param>
        /// <param name="oResponseData">Response Data</param>
        /// <returns>TrackFetchResult</returns>
        public override TrackFetchResult ExtractTrackDataFromResponse(
            string sourceUrl, string oResponseData, bool ignoreGenre, bool isSearch)
        {
            // Load HTML Document
            HtmlAgilityPack.HtmlDocument oHTMLDocument =
                new HtmlAgilityPack.HtmlDocument();

            // LoadHtml does not throw on malformed markup; a page with no rows simply falls
            // through to the else branch below.
            oHTMLDocument.LoadHtml(oResponseData);

            LogWriter.Debug("HTML loaded");

            List<APICommon.Common.DLL_Track> tracks =
                    new List<APICommon.Common.DLL_Track>();

            bool olderTrackFound = false;

            int noOfRawTracks = 0;

            // The class values must match exactly, including the trailing space in 'listItem '.
            // When nothing matches, SelectNodes returns null, so no tracks are found,
            // noOfRawTracks stays 0 and no next page is requested.
            HtmlNodeCollection itemDivs =
                oHTMLDocument.DocumentNode.SelectNodes(
                    ".//div[@class='listItem ' or @class='listItem listItem_bgCol']");

            if (itemDivs != null)
            {
                foreach (HtmlNode cellRow in itemDivs)
                {

                    // On cancellation, the rows extracted so far are still returned, and paging is
                    // decided from the counts reached at that point.
                    if (BackgroundJobManager.StopIsPending())
                    {
                        break;
                    }

                    string trackURL = GetAttributeValue(cellRow,
                        "./div[@class='col_2']/div/p/a", "href");

                    // The href is site-relative, so the domain is prefixed; a missing link stays
                    // null.
                    if (trackURL != null)
                        trackURL = BaseDatasourceDomain + trackURL;

                    string label = GetHtmlNodeValue(cellRow, "./div[@class='col_1']/div[@class='col_1_topDiv']/div[@class='text']/a[3]");

                    List<string> genres = new List<string>();

                    // A missing genre header becomes "Unspecified". The split pieces are not
                    // trimmed, so "House, Techno" yields " Techno", and that piece must match
                    // ActiveGenres exactly, leading space included.
                    string genreRaw = GetHtmlNodeValue(cellRow,
                    "./div[@class='headline']/div[@class='headline_3']") ?? "Unspecified";

                    // Hmmm apparently > 1 genre can be included in the genre header part,
                    // split them and process them using old logic + new refactored logic
                    string[] rawGenres = genreRaw.Split(',');

                    foreach (string genre in rawGenres)
                    {
                        // During search every genre from the header is kept, with no check against
                        // ActiveGenres.
                        if (isSearch || ActiveGenres.Contains(genre))
                        {
                            genres.Add(genre);
                        }
                    }

                    // A row with no active genre still counts as a raw track, so a page filtered
                    // out entirely does not stop paging.
                    if (genres.Count == 0)
                    {
                        noOfRawTracks += 1;
                        continue;
                    }

                    // Fall back to release date
                    string releaseDateString =
                        GetHtmlNodeValue(cellRow,
                            "./div[@class='headline']/div[@class='headline_1']");
                    DateTime releaseDate;

                    if (releaseDateString != null)
                    {
                        // Takes the first 10 characters, such as "21-03-2014". Shorter text
                        // is kept whole and left to the parse below.
                        if (releaseDateString.Length > 10)
                            releaseDateString = releaseDateString.Substring(0, 10);

                        // The format comes from the date text itself, using "-" as the separator;
                        // "dd-MM-yyyy" is used when no format is returned.
                        string rdateFormat = Utils.GetFormatFromDateString(releaseDateString, "-") ?? "dd-MM-yyyy";

                        try
                        {

                            // A parse failure, like a missing date below, skips the row without
                            // counting it toward noOfRawTracks.
                            releaseDate = DateTime.ParseExact(releaseDateString, rdateFormat, CultureInfo.InvariantCulture);

                            LogWriter.Debug("RDate[" + releaseDate.ToString() + "]");
                        }
                        catch (Exception)
                        {
                            LogWriter.Warn("[" + Name + "] Failed parsing release date from [" + releaseDateString + "] using format [" + rdateFormat + "], Jumping to next");

                            continue;
                        }
                    }
                    else
                    {
                        // A row without a release date is skipped and not counted.
                        LogWriter.Debug("Jumping to next");
                        continue;
                    }

                    // Test to see if this is a new track
                    if (!isSearch && releaseDate.Date < TrackReleaseDateStartThreshold.Date)
                    {
                        // Only the dates are compared, so a release on the threshold day itself is
                        // kept. The break leaves the rest of the page unread and prevents the
                        // next-page request.
                        olderTrackFound = true;

                        LogWriter.Debug("Older track found, stopping fetch TrackRDate[" + releaseDate.Date + "] FromDate[" + TrackReleaseDateStartThreshold.Date + "]");

                        break;
                    }

                    // Extract CoverURL
                    LogWriter.Debug("Extracting CoverURL");
                    string imageURL = GetAttributeValue(cellRow,
                            "./div[@class='col_1']/div[@class='col_1_topDiv']/div[@class='img']/a/img", "src");

                    // Swaps the "/medium/" path segment for "/large/" to point at the bigger cover
                    // image.
                    if (imageURL != null)
                        imageURL = BaseDatasourceDomain + imageURL.Replace("/medium/", "/large/");

                    LogWriter.Debug("CoverURL[" + imageURL + "]");

                    // Listing pages carry the reference as href "javascript:playRelease(886372);",
                    // while search pages carry it as onclick "playRelease('886372');". These
                    // prefix and suffix pairs strip either wrapper.
                    string wppCatRefAttrKey = "href";
                    string wppCatRefPrefixToRemove = "javascript:playRelease(";
                    string wppCatRefSuffixToRemove = ");";

                    if (isSearch)
                    {
                        wppCatRefAttrKey = "onclick";

                        wppCatRefPrefixToRemove = "playRelease('";

                        wppCatRefSuffixToRemove = "');";
                    }

                    // href="javascript:playRelease(886372);"
                    string catRef =
                            GetAttributeValue(cellRow,
                                "./div[@class='foot']/div[@class='playaddalltoplayer']/a[1]", wppCatRefAttrKey);

                    // Example: "javascript:playRelease(886372);" becomes "886372". A missing
                    // attribute becomes "", which fails the number test below.
                    catRef = (catRef ?? "").Replace(wppCatRefPrefixToRemove, "").Replace(wppCatRefSuffixToRemove, "");

                    // A row whose reference is not numeric is skipped without being counted.
                    if (!StringHelper.StringIsNumber(catRef))
                    {
                        LogWriter.Warn("Failed to extract catalogue number");

                        continue;
                    }

                    // A null result means the row yields no tracks and adds nothing to
                    // noOfRawTracks.
                    WPPData wppData =
                          ResolveExtendedTrackData(catRef);

                    if (wppData != null)
                    {
                        // For stems JSON API results give us one entry per "release" rather
                        // than one per "track". So will need to iterate here.
                        foreach (WPPReleaseTrack wppReleaseTrack in wppData.releaselist)
                        {

                            // Each release entry becomes a separate track, sharing the row's
                            // label, genres, date, cover and source URL.
                            string artist = wppReleaseTrack.name.Trim();

                            // Strips the "(plus STEM)" marker so the title matches the plain track
                            // title.
                            string titleX = wppReleaseTrack.title.Replace("(plus STEM)", "").Trim();

                            int bpm = wppReleaseTrack.bpm;

                            // Preview URL: Hack because last part of path after "/tracks/" is the filename sans ext, but includes artist (potentially mixed with unknown other info)
                            //  and we can't rely on artists listed in API response matching raw artist
                            string previewURL = (BaseDatasourceDomain + wppReleaseTrack.path + "_000.00_000.45.mp3")
                                                .Replace("/tracks/", "/trax/");

                            // The preview URL is built from the release path by appending the clip
                            // suffix and swapping "/tracks/" for "/trax/".
                            LogWriter.Debug("PreviewURL[" + previewURL + "]");

                            List<PriceData> thePrices = new List<PriceData>();

                            // The raw price is given a "€" prefix before conversion. A null result
                            // leaves the track without prices, so it cannot be added to the cart.
                            PriceData priceData =
                                   ConvertRawPriceToCurrency("€" + wppReleaseTrack.price);

                            if (priceData != null)
                            {
                                // The lossy price keeps the plain track_id as its catalogue
                                // number, which is what GetAddTrackToCartURL puts into the cart
                                // URL.
                                PriceData priceNonLossless =
                                     new PriceData(priceData.Price,
                                         priceData.CurrencyIndicator,
                                         priceData.CurrencyCode,
                                         "stem-lossy",
                                          wppReleaseTrack.track_id);

                                thePrices.Add(priceNonLossless);

                                // The lossless price is the lossy price passed through
                                // AddLosslessWeighting, with catalogue number "w" + track_id.
                                priceNonLossless =
                                     new PriceData(AddLosslessWeighting(priceData.Price,
                                         priceData.CurrencyCode),
                                         priceData.CurrencyIndicator,
                                         priceData.CurrencyCode,
                                         "stem-lossless",
                                          "w" + wppReleaseTrack.track_id);

                                thePrices.Add(priceNonLossless);
                            }

                            // Counted before the IsEnoughTrackData check, so rejected tracks still
                            // keep paging going.
                            noOfRawTracks += 1;
                            
                            // The empty third argument leaves that field blank before the track is
                            // converted to the standard format.
                            DLL_Track track = APICommon.TrackComparison.TrackComparisonManager.TransformRawTrackToStandardFormat(
                                new DLL_Track(
                                titleX,
                                artist,
                                "",
                                label,
                                genres.ToArray(), 
                                releaseDate,
                                previewURL,
                                imageURL));

                            foreach (PriceData price in thePrices)
                            {
                                track.AddPrice(Name, price);
                            }

                            track.AddSource(Name, trackURL);

                            track.Bpm = bpm;

                            // Tracks lacking enough data are logged with the source URL and
                            // dropped from the result.
                            if (IsEnoughTrackData(track))
                            {
                                tracks.Add(track);

                                LogWriter.Debug("EXTRACTED " + track.DumpTrackData(true));
                            }
                            else
                            {
                                LogWriter.Warn(
                              string.Format("Insufficient extracted track data, Name[{0}] SourceURL[{1}] EXTRACTED: {2}",
                                        Name, sourceUrl, track.DumpTrackData(true)));
                            }
                        } // foreach wppReleaseTrack
                    } // if (wppData != null)
                } // foreach (HtmlNode cellRow in itemDivs)
            }
            else
            {
                // Html didn't contain required Html cells or didn't contain the basic
                // price and track data that are mandatory
                LogWriter.Debug("Missing Info Cells or basic track data");
            }
            string nextPageURL = null;

            LogWriter.Debug("More pages? OlderTrackFound[" + olderTrackFound + "] noOfRawTracks[" + noOfRawTracks + "]");

            // Example: a page of 20 rows that all fail the genre filter gives noOfRawTracks 20, so
            // the next page is still fetched. A page whose rows all lack dates gives 0, and paging
            // stops.
            if (!olderTrackFound && noOfRawTracks > 0)
            {
                nextPageURL = GetNextPageUrl(sourceUrl, isSearch);
            }

            return new TrackFetchResult(tracks, nextPageURL, noOfRawTracks);

        }

    }

}
