using System;
using APICommon.Common;
using APICommon.TrackComparison;
using APICommon.TrackDatasourceConfig;
using HtmlAgilityPack;

namespace Core
{
	public class TrackDatasourceJunoDownload : TrackDatasourceHtml
	{
		internal TrackDatasourceJunoDownload(TrackDatasourceConfig config) : base(config)
		{
		}

		// Default constructor, can also be created by TrackDatasource class (different config).
		public TrackDatasourceJunoDownload()
		{
		}

		/// <summary>
		/// Lossless requests ask for "wav", all others for "mp3_192".
		/// </summary>
		internal override string ReplaceFormatToken(string url, bool lossless)
		{
			return url.Replace("__FORMAT__", lossless ? "wav" : "mp3_192");
		}

		/// <summary>
		/// GBP doubles the base price. Every other listed currency returns a fixed amount whatever
		/// basePrice is. Unknown codes fall back to LosslessWeighting.
		/// </summary>
		public override double GetLosslessWeighting(string currencyCode, double basePrice)
		{
			switch (currencyCode)
			{
				case "GBP":
					double gbpWeighting = basePrice*2;
					// set GBP weighting higher than
					// the initial manual guess by 1 penny
					// When the cost of the lossless conversion is only +1 penny over our estimate
					if (gbpWeighting.Equals(1.98)) return gbpWeighting + 0.01;
					return gbpWeighting;
				case "USD":
					return 2.67;
				case "AUD":
					return 3.09;
				case "EUR":
					return 2.48;
				case "JPY":
					return 254.01;
				case "CNY":
					return 20.26;
			}
			LogWriter.Warn("No lossless weighting found for currency [" + currencyCode + "], returning default [" + LosslessWeighting + "]");
			return LosslessWeighting;
		}

		//Juno has various base pricings.  US, UK, Euro and AUS
		public override string CurrencyCodeFromGeoLocation(string geoLocationCountryCode)
		{
			string continentCode = CurrencyManager.ResolveCountryCodeToContinentCode(geoLocationCountryCode);
			
			// cast out the Euro countries and those that don't import to UK
			if (continentCode != null && continentCode.Equals ("EU"))
			{
				if (!CurrencyManager.GeoLocationUsesEuro (geoLocationCountryCode))
				{
					return "GBP";
				}
				return "EUR";
			}

			// standard behaviour of expecting the local country code to map
			return CurrencyManager.ResolveGeoLocationToCurrency(geoLocationCountryCode);
		}
	}
}
