/*
 * Serializable bundle of tracks with app, cart and store identifiers for adding tracks to a store
 * cart.
 */
using System;
using System.Collections.Generic;
namespace APICommon.Common
{
    [Serializable()]
    public class AddToStoreViaWebsiteCartData
    {
        public List<DLL_Track> Tracks;
        public string AppId;
        public string CartId;
        public string StoreKey;
    }
}
