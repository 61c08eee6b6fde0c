/*
 * Carries the data for one cart item teaser: a track, a list of price entries each paired with a
 * double, a currency symbol and a flag for stem availability from the store in context. The
 * constructor sets all four values once, and read-only properties expose them.
 */
using APICommon.Common;
using System.Collections.Generic;

namespace Core.ShoppingCartLogic
{
    public class CartItemTeaserData
    {
        private readonly DLL_Track _track;
        private readonly List<KeyValuePair<DLL_TrackPrice, double>> _orderedAccuratePrices;
        private readonly string _currencySymbol;
        private readonly bool _availableAsStemFromStoreInContext;

        public DLL_Track Track
        {
            get { return _track; }
        }

        public List<KeyValuePair<DLL_TrackPrice, double>> OrderedAccuratePrices
        {
            get { return _orderedAccuratePrices; }
        }

        public string CurrencySymbol
        {
            get { return _currencySymbol; }
        }

        public bool AvailableAsStemFromStoreInContext
        {
            get { return _availableAsStemFromStoreInContext; }
        }

        public CartItemTeaserData(DLL_Track track, List<KeyValuePair<DLL_TrackPrice, double>> orderedAccuratePrices, string currencySymbol, bool availableAsStemFromThisStore)
        {
            _track = track;
            // The list is stored by reference, not copied, so later changes the caller makes to it
            // show through OrderedAccuratePrices; its order is whatever the caller supplied.
            _orderedAccuratePrices = orderedAccuratePrices;
            _currencySymbol = currencySymbol;
            _availableAsStemFromStoreInContext = availableAsStemFromThisStore;
        }
    }
}
