using System;

namespace APICommon.Common
{
    /// <summary>
    /// Price as stored before prices carried a currency: only the source and the amount.
    /// </summary>
    [Serializable]
    public class DLL_LegacyTrackPrice
    {
        public string Source { get; set; }
        public double Price { get; set; }

        public DLL_LegacyTrackPrice()
        {
        }

        public DLL_LegacyTrackPrice(string source, double price)
        {
            Source = source;
            Price = price;
        }
    }
}
