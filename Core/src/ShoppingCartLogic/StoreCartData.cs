using System.Collections.Generic;
using APICommon.Common;

namespace Core.ShoppingCartLogic
{
    /// <summary>
    /// A per-store summary for the buy form: identity, the tracks it is cheapest for, the tracks it
    /// can sell at all, and their average price.
    /// </summary>
    public class StoreCartData
    {
        private readonly string _name;
        private readonly string _label;
        private readonly List<DLL_Track> _cheapestTracks;
        private readonly List<DLL_Track> _availableTracks;
        private readonly double _averagePrice;
        private readonly TrackDatasource _datasource;
        private readonly bool _canUseShoppingCart;

        /// <summary>
        /// Gets the unique name of the Datasource
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        
        /// <summary>
        /// Gets the friendly name of the Datasource (used for GUI)
        /// </summary>
        public string Label
        {
            get { return _label; }
        }
        
        /// <summary>
        /// Gets the tracks this store can sell for it's best price
        /// </summary>
        public List<DLL_Track> CheapestTracks
        {
            get { return _cheapestTracks; }
        }

        /// <summary>
        /// Gets the list of tracks this store can sell to the user (at any price)
        /// </summary>
        public List<DLL_Track> AvailableTracks
        {
            get { return _availableTracks; }
        }

        /// <summary>
        /// The average price of the tracks this store can sell
        /// a 0 value means the store has no price above zero for them
        /// </summary>
        public double AveragePrice
        {
            get { return _averagePrice; }
        }

        public bool CanUseShoppingCart
        {
            get { return _canUseShoppingCart; }
        }

        public StoreCartData(TrackDatasource datasource, List<DLL_Track> cheapest, List<DLL_Track> available)
        {
            _datasource = datasource;
            // Requires a non-null datasource, since its name and label are read immediately.
            _name = _datasource.GetName();
            _label = _datasource.GetLabel();
            _canUseShoppingCart = datasource.CanUseShoppingCart;
            _cheapestTracks = cheapest;
            _availableTracks = available;
            // The average covers every available track, not only the cheapest ones.
            // GetStoreCartData sorts the store list by this value.
            _averagePrice = ShoppingCartHelper.GetAverageAccuratePrice(datasource, _availableTracks);
        }
    }
}
