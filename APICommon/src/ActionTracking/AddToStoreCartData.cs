/*
 * Holds the payload for AddToStoreCart actions: a store name plus the tracks added to that cart,
 * which ActionTrackingHelper stores as XML.
 */
using APICommon.Common;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace APICommon.ActionTracking
{
    [Serializable]
    [XmlInclude(typeof(List<DLL_Track>))]
    public class AddToStoreCartData
    {
        public string StoreName { get; set; }
        public List<DLL_Track> Tracks { get; set; }

        /// <summary>
        /// Starts with an empty name and an empty list, so a new instance has no null members.
        /// </summary>
        public AddToStoreCartData()
        {
            StoreName = "";
            Tracks = new List<DLL_Track>();
        }

        /// <summary>
        /// Stores the given list reference as it is, including null.
        /// </summary>
        public AddToStoreCartData(string storeName, List<DLL_Track> tracks)
        {
            StoreName = storeName;
            Tracks = tracks;
        }
    }
}
