using System;
using System.Reflection;
using System.Collections.Generic;
using log4net;
using System.IO;
using APICommon.Common;
using Core.DataAccess;
using System.Data;
using System.Globalization;

namespace Core
{
	public class CurrencyManager
	{
		private const string CurrencyDataStoreFileName		= "iso.s3db";
		private const string DefaultCountryCode				= "GB";
		private const string DefaultCurrencyCode			= "GBP";
		/// <summary>
		/// 60 * 24 * 7 = 10080 minutes, which is one week.
		/// </summary>
		private const int ExchangeRateRefreshThresholdMinutes	= (60 * 24 * 7);
		private const int ExchangeRateForceRefreshThresholdMinutes	= 1; 

		protected static readonly ILog LogWriter			= log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly string SourceDBFile			= Path.Combine(ConfigurationHelper.sApplicationInstallPath, CurrencyDataStoreFileName);
		private static readonly string TargetDBFile			= Path.Combine(ConfigurationHelper.sConfigurationPath, CurrencyDataStoreFileName);
		
		private static IDatabaseManager _databaseManager	= null;

		/// <summary>
		/// When no manager is given, a manager is created on the local copy of the database. Every
		/// other method needs Setup to have run first.
		/// </summary>
		public static void Setup(IDatabaseManager databaseManager = null)
		{
			if (databaseManager != null)
			{
				_databaseManager = databaseManager;
			}
			else
			{
				// The bundled database is copied only when no copy exists yet, so refreshed rates
				// in the configuration copy survive restarts.
				if (!File.Exists(TargetDBFile))
				{
					File.Copy(SourceDBFile, TargetDBFile);
				}

				_databaseManager = new DatabaseManager(TargetDBFile, "CurrencyManager");
			}
		}

		//makes a value safe to place inside a single quoted sql literal
		private static string EscapeSqlValue(string value)
		{
			// Doubling single quotes keeps a value such as O'Brien inside its literal. null is
			// passed through unchanged.
			return (value == null) ? null : value.Replace("'", "''");
		}

		public static string ResolveGeoLocation()
		{
			LogWriter.Debug("Resolving GeoLocation");
			string ipAddress = null;

			try { ipAddress = NetworkHelper.GetExternalIpAddress(); }
			catch (Exception ex) { LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed resolving external IP address")); }

			bool ipAddressResolved = (ipAddress != null) && (ipAddress.Equals("") == false);

			if (ipAddressResolved == true)
			{
				LogWriter.Debug("Trying to resolve GeoLocation from IpAddress[" + ipAddress + "]");
				string countryCode = null;
				try { countryCode = NetworkHelper.ResolveIpAddressToCountryCode(ipAddress); }
				catch (Exception ex) { LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Failed resolving country from IP address")); }

				if ((countryCode != null) && (countryCode.Equals("") == false))
				{
					LogWriter.Info("Resolved GeoLocation to [" + countryCode + "]");
					// Many lookups return UK for the United Kingdom, but the country table and the
					// currency switch expect GB.
					if (countryCode.Equals("UK") == true) // we need GB otherwise currency poo, but lots of places return UK for the UK region
					{
						LogWriter.Debug("Converted UK to GB to be more ISO compliant");
						countryCode = DefaultCountryCode;
					}
					return countryCode;
				}
				else LogWriter.Debug("Failed resolving country from ip address");
			}
			else LogWriter.Debug("Failed obtaining external ip address");

			//as a backup we check the computer's region settings
			string regionCode = GetCountryCodeFromComputerRegionSettings();
			// The region fallback is used only when both the external IP lookup and the country
			// lookup failed or returned nothing.
			if (StringHelper.StringNotEmpty(regionCode) == true)
			{
				LogWriter.Debug("Returning country from computer region settings [" + regionCode + "]");
				return regionCode;
			}

			//We failed to locate the user - we may as well return the default
			LogWriter.Warn("GeoLocation resolution failed, returning default [" + DefaultCountryCode + "]");
			return DefaultCountryCode;
		}

		private static string GetCountryCodeFromComputerRegionSettings()
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}

		public static string ResolveGeoLocationToCurrency(string countryCode)
		{
			string currencyCode = null;

			LogWriter.Debug("Resolving CountryCode[" + countryCode + "] to a CurrencyCode");

			//We check some countries we are sure about first.
			if (countryCode != null) switch (countryCode)
			{
				// The default country GB maps to GBP here. Countries not listed fall through to
				// the continent lookup.
				case (DefaultCountryCode) : currencyCode = DefaultCurrencyCode;	break;
				case "AU"	: currencyCode = "AUD";	break;
				case "US"	: currencyCode = "USD";	break;
				case "CN"	: currencyCode = "CNY";	break;
				case "JP"	: currencyCode = "JPY";	break;
			}

			if (currencyCode == null)
			{
				LogWriter.Debug("Trying to resolve currency from Continent..");
				string continentCode = ResolveCountryCodeToContinentCode(countryCode);
				if (continentCode != null)
				{
					LogWriter.Debug("Resolved CountryCode to ContinentCode[" + continentCode + "]");
					switch (continentCode)
					{
						// Only Europe and North America map by continent. Other continents, and
						// countries missing from the table, end up with the default currency.
						case("EU") : currencyCode = "EUR";	break;
						case("NA") : currencyCode = "USD";	break;
					}
				}
				else LogWriter.Warn("Failed resolving CountryCode[" + countryCode + "] to a ContinentCode");
			}

			//And fallback to the default currency
			if (currencyCode == null)
			{
				LogWriter.Debug("Couldn't resolve CountryCode[" + countryCode + "] to a currency so default is being used");
				currencyCode = DefaultCurrencyCode;
			}

			LogWriter.Info("Returning CurrencyCode[" + currencyCode + "] for CountryCode[" + countryCode + "]");

			return currencyCode;
		}

		public static bool GeoLocationUsesEuro(string countryCode)
		{
			// The count is parsed with the invariant culture so the result does not depend on the
			// machine's number format.
			return (int.Parse(_databaseManager.ExecuteScalar("select count(Code) from EUCountries where Code = '" + EscapeSqlValue(countryCode) + "'"), CultureInfo.InvariantCulture) > 0);
		}

		public static string ResolveCountryCodeToContinentCode(string countryCode)
		{
			return _databaseManager.ExecuteScalar("select ContinentCode from Countries where Code = '" + EscapeSqlValue(countryCode) + "'");
		}

		public static List<DropDownOption> GetCountryCodeChooserOptions()
		{
			List<DropDownOption> options = new List<DropDownOption>();
			DataTable table = _databaseManager.GetDataTable("select Code, Name from Countries");
			foreach (DataRow row in table.Rows)
			{
				options.Add(new DropDownOption { Value = (string)row["Code"], Name = (string)row["Name"] });
			}
			return options;
		}

		public static List<DropDownOption> GetCurrencyCodeChooserOptions()
		{
			List<DropDownOption> options = new List<DropDownOption>();
			DataTable table = _databaseManager.GetDataTable("select Code, Name, Symbol from SupportedCurrencies");
			foreach (DataRow row in table.Rows)
			{
				options.Add(new DropDownOption { Value = (string)row["Code"], Name = (string)row["Name"] + " (" + (string)row["Symbol"] + ")" });
			}
			return options;
		}

		public static List<string> GetSupportedCurrencyCountryCodes()
		{
			List<string> currencyCodes = new List<string>();
			DataTable table = _databaseManager.GetDataTable("select Code from SupportedCurrencies");
			foreach (DataRow row in table.Rows)
			{
				currencyCodes.Add((string)row["Code"]);
			}
			return currencyCodes;
		}

		//it is the job of this function to handle errors and obtain a valid exchange value, all other functions 
		//that ask for exchange rate information can expect a valid value, and all secondary db ensuring functions
		//should be called from this function
		public static double ConvertPriceToCurrency(double price, string sourceCurrencyCode, string targetCurrencyCode)
		{
			LogWriter.Debug("Converting Price[" + price + "] from Source[" + sourceCurrencyCode + "] to Target[" + targetCurrencyCode + "]");
			// The comparison is case-sensitive, so "gbp" and "GBP" are treated as different
			// currencies and go through the rate lookup.
			if (sourceCurrencyCode.Equals(targetCurrencyCode) == false)
			{
				double exchangeRate = GetExchangeRate(sourceCurrencyCode, targetCurrencyCode);
				// GetExchangeRate returns -1 when no rate row exists, so a missing rate triggers
				// one forced refresh of the source currency and then a single retry. Failed
				// lookups are never cached, so the retry reads the database again.
				if (exchangeRate <= -1)
				{
					// force=true lowers the staleness threshold to one minute, so rates refreshed
					// less than a minute ago are not fetched again even here.
					RefreshExchangeRates(sourceCurrencyCode, true);
					exchangeRate = GetExchangeRate(sourceCurrencyCode, targetCurrencyCode);
				}

				LogWriter.Debug("ExchangeRate[" + exchangeRate + "]");
				if (exchangeRate > -1)
				{
					double convertedPrice = price * exchangeRate;
					LogWriter.Info("Converted Price[" + sourceCurrencyCode + "][" + price + "] to [" + targetCurrencyCode + "][" + convertedPrice + "]");
					return convertedPrice;
				}
			}
			// Callers get the unconverted price both when the codes match and when no rate could
			// be found. A return value equal to the input does not prove the conversion succeeded.
			return price;	//cant convert
		}

		private static double GetExchangeRate(string sourceCurrencyCode, string targetCurrencyCode)
		{
			// Source and target are concatenated with no separator, so each ordered pair of
			// three-letter codes gets its own key. A GBP->USD rate is never reused for USD->GBP.
			string cacheKey = "ExchangeRate" + sourceCurrencyCode + targetCurrencyCode;
			object cachedResult;
			if (MemoryCache.GetItemFromCache(cacheKey, out cachedResult))
			{
				LogWriter.Debug("Returned cached exchange rate[" + (double)cachedResult + "]");
				return (double)cachedResult;
			}

			double exchangeRate;
			if (double.TryParse(_databaseManager.ExecuteScalar("select Rate from ExchangeRates where SourceCode = '" + EscapeSqlValue(sourceCurrencyCode) + "' and TargetCode = '" + EscapeSqlValue(targetCurrencyCode) + "'"), out exchangeRate))
			{
				LogWriter.Debug("Returned LIVE exchange rate[" + exchangeRate + "]");
				// The value returned is whatever the cache hands back for the key, cast to double.
				return (double)MemoryCache.AddItemToCache(cacheKey, exchangeRate);
			}

			LogWriter.Error("Failed to get exchange rate for SourceCurrencyCode[" + sourceCurrencyCode + "] TargetCurrencyCode[" + targetCurrencyCode + "]");
			return -1;
		}

		public static string GetCurrencySymbol(string currencyCode)
		{
			string cacheKey = "CurrencySymbol" + currencyCode;
			object cachedResult;
			if (MemoryCache.GetItemFromCache(cacheKey, out cachedResult))
			{
				LogWriter.Debug("Returned cached currency symbol[" + (string)cachedResult + "]");
				return (string)cachedResult;
			}

			LogWriter.Debug("Returning LIVE currency symbol");
			return (string)MemoryCache.AddItemToCache(cacheKey, _databaseManager.ExecuteScalar("select Symbol from SupportedCurrencies where Code = '" + EscapeSqlValue(currencyCode) + "'"));
		}

		//Deals with pound and euro which have more than one possibility
		//Returns null if argument is null as we dont want to assume GBP
		public static string GetCurrencyCodeFromSymbol(string currencySymbol)
		{
			if ( (currencySymbol != null) && (currencySymbol.Equals("") == false) )
			{
				string cacheKey = "CurrencyCodeFromSymbol" + currencySymbol;
				object cachedResult;
				if (MemoryCache.GetItemFromCache(cacheKey, out cachedResult))
				{
					LogWriter.Debug("Returned cached currency code[" + (string)cachedResult + "]");
					return (string)cachedResult;
				}

				//REASON for the polarity of you next conditional blocks is that we found some code in the app using currency with a symbol not
				//a currency code and running it through the below code which gave an invalid result for dollar and yen.
				if (currencySymbol.Equals("$") || currencySymbol.Equals("¥"))
				{
					return null; //we have to return null as we dontt know whether its USD or AUD for dollar, or JPY or CNY for yen
				}

				//We try find it in the database first
				string currencyCode = _databaseManager.ExecuteScalar("select Code from SupportedCurrencies where Symbol = '" + EscapeSqlValue(currencySymbol) + "'");

				//Backup 1: to see if the passed value is actually a country code
				if ( (currencyCode == null) || (currencyCode.Equals("") == true) )
				{
					// ResolveGeoLocationToCurrency never returns null and falls back to GBP. As a
					// result, any two-character input that is not a known symbol resolves, unknown
					// ones to GBP.
					if (currencySymbol.Length == 2) //if its two letters we should treat it as a country code (2 letter iso)
					{
						currencyCode = ResolveGeoLocationToCurrency(currencySymbol);
					}
				}

				//Backup 2: maybe the passed value was actually a currency code, its 3 characters and has a supported code
				if ((currencyCode == null) || (currencyCode.Equals("") == true))
				{
					// This check comes before the ISO3 country check, so a string that is both a
					// supported currency code and an ISO3 country code is taken as a currency.
					if ((currencySymbol.Length == 3) && (IsValidSupportedCurrencyCode(currencySymbol) == true))
					{
						currencyCode = currencySymbol;
					}
				}

				//Backup 3: maybe we got an ISO 3 char country code instead of ISO 2
				if ((currencyCode == null) || (currencyCode.Equals("") == true))
				{
					if (currencySymbol.Length == 3) //if its three letters we should treat it as an iso3 country code
					{
						string iso2 = ResolveIso3CountryCodeToIso2CountryCode(currencySymbol);
						// ISO3 codes with no matching country leave the result unset, and the
						// method then returns null.
						if (iso2 != null) currencyCode = ResolveGeoLocationToCurrency(iso2);
					}
				}

				if ((currencyCode != null) && (currencyCode.Equals("") == false))
				{
					LogWriter.Debug("Returning LIVE currency code [" + currencyCode + "]");
					// Only successful resolutions are cached. Failed symbols are looked up again
					// on every call.
					return (string)MemoryCache.AddItemToCache(cacheKey, currencyCode);
				}
				else
				{
					LogWriter.Error("Failed resolving currency symbol [" + currencySymbol + "]");
					return null;
				}
			}
			LogWriter.Error("Attempt to resolve NULL currency symbol");
			return null;
		}

		public static bool IsValidSupportedCurrencyCode(string code)
		{
			return _databaseManager.ExecuteScalar("select Code from SupportedCurrencies where Code = '" + EscapeSqlValue(code) + "'").Equals(code);
		}

		public static string ResolveIso3CountryCodeToIso2CountryCode(string iso3CountryCode)
		{
			string iso2CountryCode = _databaseManager.ExecuteScalar("select Code from Countries where ISO3 = '" + EscapeSqlValue(iso3CountryCode) + "'");
			if ((iso2CountryCode != null) && (iso2CountryCode.Equals("") == false)) return iso2CountryCode;
			return null;
		}

		public static DateTime ExchangeRatesLastRefreshed(string currencyCode)
		{
			DateTime lastRefreshed;
			// min() means the oldest row for this source decides staleness. One old row makes the
			// whole set stale even if the other rows are newer.
			if (DateTime.TryParse(_databaseManager.ExecuteScalar("select min(LastRefreshed) from ExchangeRates where SourceCode = '" + EscapeSqlValue(currencyCode) + "'"), out lastRefreshed))
			{
				LogWriter.Debug("LastRefreshed [" + lastRefreshed + "]");
				return lastRefreshed;
			}
			// MinValue stands for "never refreshed" and also covers a missing or unparsable value.
			// AreExchangeRatesStale treats it as stale.
			return DateTime.MinValue;
		}

		public static bool AreExchangeRatesStale(string currencyCode, bool force)
		{
			LogWriter.Debug(string.Format("AreExchangeRatesStale Force[{0}]", force));
			int refreshThresholdMinutes = ExchangeRateRefreshThresholdMinutes;
			if (force) refreshThresholdMinutes = ExchangeRateForceRefreshThresholdMinutes;
			LogWriter.Debug(string.Format("RefreshThresholdMinutes[{0}]", refreshThresholdMinutes));
			try
			{
				DateTime lastRefreshed = ExchangeRatesLastRefreshed(currencyCode);
				if (lastRefreshed != DateTime.MinValue)
				{
					LogWriter.Debug("LastRefreshed [" + lastRefreshed + "]");
					// For example, rates refreshed at 10:00 are stale from 10:01 when forced, and
					// otherwise from the same time seven days later.
					if (lastRefreshed.AddMinutes(refreshThresholdMinutes) <= DateTime.Now)
					{
						LogWriter.Warn("Exchange rates for Currency[" + currencyCode + "] outside the RefreshThreshold[" + refreshThresholdMinutes + "]mins Last Refreshed[" + lastRefreshed + "] so needs a refresh");
						return true;
					}
					else return false;
				}
				else
				{
					LogWriter.Warn("Exchange rates for Currency[" + currencyCode + "] dont appear to have ever been refreshed so needs a refresh");
					return true;
				}
			}
			catch (Exception ex)
			{
				LogWriter.Error(ErrorHandler.ExtractExceptionInfo(ex, "Problem getting last refresh time for exchange rate CurrencyCode[" + currencyCode + "]"));
				// If the last refresh time cannot be read, the rates are treated as stale so a
				// refresh is still attempted.
				return true;
			}
		}

		public static void RefreshExchangeRates(string currencyCode, bool force)
		{
			LogWriter.Debug("Refreshing exchange rates for [" + currencyCode + "]");
			if (AreExchangeRatesStale(currencyCode, force))						//check threshold
			{
				ExchangeRateFetcher exchangeRateFetcher = new ExchangeRateFetcher(currencyCode);
				if ( exchangeRateFetcher.ExchangeRatesExist() )					//ensure we actually got some values
				{
					// The delete and all inserts share one transaction, so a failure part way
					// leaves the old rates for this source currency in place.
					_databaseManager.StartTransaction();						//If any query fails, we dont want to lose the old data, so TRANSACT

					//we opt for a prepared insert statement rather than a transactional delete then insert because its nearly twice as fast
					_databaseManager.PrepareStatement("RefreshExchangeRates", "insert into ExchangeRates (SourceCode, TargetCode, Rate, LastRefreshed) values " +
					"(@SourceCode, @TargetCode, @Rate, @LastRefreshed)");

					// The delete runs only after the fetcher has confirmed it has rates, so an
					// empty fetch never wipes existing data.
					_databaseManager.ExecuteNonQuery("delete from ExchangeRates where SourceCode = '" + EscapeSqlValue(currencyCode) + "'");

					foreach (string targetCurrencyCode in GetSupportedCurrencyCountryCodes())
					{
						// Supported currencies the fetcher has no rate for are skipped. After
						// commit they have no row, and a later conversion to them forces another
						// refresh attempt.
						if (exchangeRateFetcher.ExchangeRateExists(targetCurrencyCode))
						{
							double exchangeRate = exchangeRateFetcher.ExchangeRate(targetCurrencyCode);
							Dictionary<string, object> parameters = new Dictionary<string, object>
							{
								{"SourceCode"		, currencyCode},
								{"TargetCode"		, targetCurrencyCode},
								{"Rate"				, exchangeRate},
								{"LastRefreshed"	, DatabaseManager.DateTimeToStringForDB(DateTime.Now)},
							};

							_databaseManager.ExecutePreparedNonQuery("RefreshExchangeRates", parameters);
							LogWriter.Debug("TargetCurrencyCode[" + targetCurrencyCode + "] Rate[" + exchangeRate + "]");
						}
					}
					_databaseManager.CommitTransaction();
				}
				// This runs whether or not any rates were fetched, so the prepared statement never
				// outlives a single refresh call.
				_databaseManager.ClearPreparedStatements(new string[]{"RefreshExchangeRates"});
			}
		}
	}
}
