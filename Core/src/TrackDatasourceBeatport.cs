/*
 * Builds Beatport add-to-cart URLs and picks a currency code from a country code, on top of the
 * HTML track datasource. GetAddTracksToCartURL writes the chosen tracks' catalogue numbers into a
 * JSON items list and appends it as the query string of AddToCartURL. CurrencyCodeFromGeoLocation
 * looks up the country's continent through CurrencyManager and maps it to a currency code, with
 * USD as the default.
 */
using System.Collections.Generic;
using APICommon.Common;
using APICommon.TrackDatasourceConfig;

namespace Core
{
    public class TrackDatasourceBeatport : TrackDatasourceHtml
    {
        internal TrackDatasourceBeatport(TrackDatasourceConfig config) : base(config)
        {
           
        }

        internal override string GetAddTracksToCartURL(List<DLL_Track> tracks, bool lossless)
        {
            var trackString = "{\"items\":[";

            for (var i = 0; i < tracks.Count; i++)
            {
                var catNum = "";
                foreach (var price in tracks[i].Prices)
                {
                    // Takes the catalogue number of the first price whose format contains MP3, or
                    // WAV when lossless; a track with no matching price keeps an empty number and
                    // is left out of the list.
                    if ((!lossless && price.Format.Contains("MP3")) || (lossless && price.Format.Contains("WAV")))
                    {
                        catNum = price.CatNumber;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(catNum))
                {
                    trackString = trackString + "{\"type\":\"track\",\"id\":" + catNum + "}";
                    if (i + 1 < tracks.Count)
                    {
                        trackString += ",";
                    }
                }
            }

            // A comma follows every included track except the one at the last index, so a skipped
            // final track leaves a trailing comma: three tracks with the third unmatched give
            // "...}," before this trim.
            trackString = trackString.TrimEnd(',');
            trackString += "]}";
            return AddToCartURL + "?" + trackString;
        }

        public override string CurrencyCodeFromGeoLocation(string geoLocationCountryCode)
        {

            var continentCode = CurrencyManager.ResolveCountryCodeToContinentCode(geoLocationCountryCode);
                // Continent codes not listed here fall through to the USD default.
                switch (continentCode)
                {
                    case "EU":
                        return geoLocationCountryCode != "GB" ? "EUR" : "GBP";

                    case "NA":
                        return CurrencyManager.ResolveGeoLocationToCurrency(geoLocationCountryCode);

                    case "OC":
                        return geoLocationCountryCode.Equals("AU") ? "AUD" : "USD";

                    case "AS":
                        return geoLocationCountryCode.Equals("JP") ? "EUR" : "USD";
                }

            return "USD";
        }
    }
}
