using System;

namespace APICommon.Common
{
    /// <summary>
    /// One store's price for a track: Currency holds the currency code, Format the file format and
    /// CatNumber the store's catalogue number used for carts.
    /// </summary>
    [Serializable]
    public class DLL_TrackPrice
    {
        public string Source { get; set; }
        public string Currency { get; set; }
        public double Price { get; set; }
        public string Format { get; set; }
        public string CatNumber { get; set; }

        public DLL_TrackPrice()
            : this("", "", 0)
        {
        }

        public DLL_TrackPrice(string source, string currency, double price)
            : this(source, currency, price, "", "")
        {
        }

        public DLL_TrackPrice(string source, string currency, double price, string format, string catNumber)
        {
            Source = source;
            Currency = currency;
            Price = price;
            Format = format;
            CatNumber = catNumber;
        }
    }
}
