#region Using Directives

using APICommon.Common;
using APICommon.TrackDatasourceConfig;
using System;
using System.Collections.Generic;

#endregion

namespace Core
{
    /// <summary>
    /// Handles Beatport Stems Section
    /// </summary>
    public class TrackDatasourceBeatportStems : TrackDatasourceBeatport
    {

        /// <summary>
        /// Configured Constructor
        /// </summary>
        internal TrackDatasourceBeatportStems(TrackDatasourceConfig config)
            : base(config)
        {

        }

        /// <summary>
        /// Gets the Add To Cart Url To use ot add a track 
        /// </summary>
        /// <remarks>
        /// Should be overridden for site specific implementation
        /// </remarks>
        /// <param name="tracks">List of DLL_Track</param>
        /// <returns>string</returns>
        internal override string GetAddTracksToCartURL(List<DLL_Track> tracks, bool lossless)
        {

            // e.g http://www.beatport.com/cart/update?item[7195162]=13708

            // "{"items": [ {"type": "stem", "id": "12345"} ]}"

            // http://pro.beatport.com/cart/update?{"items":[{"type":"stem","id":"7195162"}]}

            string jsonIds = "{\"items\":[";

            // A track with no matching stem price is skipped. The comma is still added based on
            // the track's position; any trailing comma is removed before the array is closed.
            for (int cnt = 0; cnt < tracks.Count; cnt++)
            {
                string catno = "";

                foreach (DLL_TrackPrice price in tracks[cnt].Prices)
                {
                    // Contains is used, so any format string that includes "stem-lossy" or
                    // "stem-lossless" matches. Only the first price that matches is used.
                    if ((!lossless && price.Format.Contains("stem-lossy"))
                        || (lossless && price.Format.Contains("stem-lossless")))
                    {
                        catno = price.CatNumber;
                        break;
                    }
                }

                if (!String.IsNullOrEmpty(catno))
                {
                    // The id is written without quotes, for example {"type":"stem","id":7195162}.
                    jsonIds += "{\"type\":\"stem\",\"id\":"
                                           + catno + "}";
                      
                    if(cnt+1 < tracks.Count)
                        jsonIds += ",";

                }

            }

            jsonIds = jsonIds.TrimEnd(',');
            jsonIds += "]}";

            // The JSON is appended raw after "?" with no URL encoding, for example
            // <AddToCartURL>?{"items":[...]}.
            return AddToCartURL + "?" + jsonIds;

        }




    }

}
