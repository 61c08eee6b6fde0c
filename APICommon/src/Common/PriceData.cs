/*
 * Holds one price read from a store, with both the currency symbol seen and the code it maps to,
 * plus the format and the catalogue number. DLL_Track.AddPrice(source, PriceData) copies all but
 * CurrencyIndicator into a DLL_TrackPrice.
 */
using System;
using System.Globalization;

namespace APICommon.Common
{
    /// <summary>
    /// A price as read from a store: CurrencyIndicator is the symbol found with it, CurrencyCode
    /// the code it resolves to.
    /// </summary>
    [Serializable]
    public class PriceData
    {
        public double Price { get; set; }
        public string CurrencyIndicator { get; set; }
        public string CurrencyCode { get; set; }
        public string Format { get; set; }
        public string CatNumber { get; set; }

        /// <summary>
        /// Zero price and empty strings, never nulls.
        /// </summary>
        public PriceData()
            : this(0, "", "", "", "")
        {
        }

        /// <summary>
        /// Field-by-field copy; a null argument throws.
        /// </summary>
        public PriceData(PriceData priceData)
            : this(priceData.Price, priceData.CurrencyIndicator, priceData.CurrencyCode, priceData.Format, priceData.CatNumber)
        {
        }

        public PriceData(double price, string currencyIndicator, string currencyCode, string format, string catNumber)
        {
            Price = price;
            CurrencyIndicator = currencyIndicator;
            CurrencyCode = currencyCode;
            Format = format;
            CatNumber = catNumber;
        }

        public override string ToString()
        {
            // Invariant culture, so 1.5 prints as "1.5" whatever the machine's locale.
            return string.Format(CultureInfo.InvariantCulture, "Price[{0}] CurrencyIndicator[{1}] CurrencyCode[{2}] Format[{3}] CatNumber[{4}]",
                Price, CurrencyIndicator, CurrencyCode, Format, CatNumber);
        }
    }
}
