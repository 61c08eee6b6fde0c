/*
 * Builds a table of exchange rates for one source currency, entirely inside the constructor. It
 * downloads an RSS feed and parses it as XML. Each item's title yields a three-letter currency
 * code, its description yields a rate, and every positive rate is stored under the upper-cased
 * code. A download or parse failure is logged and leaves the table empty. The other methods only
 * read that table, upper-casing each lookup code so callers may pass codes in any case.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using APICommon.Common;
using log4net;

namespace Core
{
    /// <summary>
    /// For exchange rates.
    /// </summary>
    public class ExchangeRateFetcher
    {
        /// <summary>
        /// One logger shared by all instances, named after the declaring type found through
        /// reflection.
        /// </summary>
        protected static readonly ILog LogWriter = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The placeholder is swapped for the source code given to the constructor to form the feed
        /// address.
        /// </summary>
        private const string BaseFeedURL = "http://%COUNTRYCODE%.fxexchangerate.com/rss.xml";

        /// <summary>
        /// Keys are always upper-cased currency codes and values are always greater than zero; the
        /// table is filled once in the constructor and never changed afterwards.
        /// </summary>
        private readonly Dictionary<string, double> _rates = new Dictionary<string, double>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceCountryCode"></param>
        public ExchangeRateFetcher(string sourceCountryCode)
        {
            var sourceUrl = BaseFeedURL.Replace("%COUNTRYCODE%", sourceCountryCode);

            LogWriter?.Debug("Refreshing rates for [" + sourceCountryCode + "] from [" + sourceUrl + "]");

            XmlNodeList itemList = null;

            try
            {
                var exchangeRateRSS = NetworkHelper.GetContentFromURL(sourceUrl);

                var exchangeRatesXml = new XmlDocument();
                // Setting no resolver stops LoadXml from fetching external resources, such as a
                // DTD, that the feed refers to.
                exchangeRatesXml.XmlResolver = null;
                exchangeRatesXml.LoadXml(exchangeRateRSS);

                itemList = exchangeRatesXml.SelectNodes(".//item");
            }
            catch (Exception e)
            {
                // On failure itemList stays null, so no rates are read and ExchangeRatesExist will
                // return false.
                LogWriter.Error(ErrorHandler.ExtractExceptionInfo(e, "Failed extracting exchange rates for Code[" + sourceCountryCode + "] from Url[" + sourceUrl + "]"));
            }

            if (itemList != null)
            {
                // Extract the rates from the RSS feed
                foreach (XmlNode item in itemList)
                {
                    // Title contains the currency code
                    var currencyCode = "";
                    var exchangeRate = 0.0;

                    // Decode the title
                    var titleNode = item.SelectSingleNode("title");

                    if (titleNode != null)
                    {
                        var title = titleNode.InnerText;

                        if (!string.IsNullOrEmpty(title))
                        {
                            // The last opening parenthesis is used so earlier brackets in a
                            // currency name are ignored; for example Euro(EUR) becomes EUR) and
                            // then EUR after the next step. With no parenthesis the whole title is
                            // kept.
                            var indexOfLastOpeningParentheses = title.LastIndexOf("(", StringComparison.Ordinal);
                            if (indexOfLastOpeningParentheses > -1)
                            {
                                title = title.Substring(indexOfLastOpeningParentheses + 1);
                            }
                            title = title.Replace(")", "");

                            // Anything but exactly three characters leaves currencyCode empty and
                            // the item is skipped later; a bare title such as Yen would still pass
                            // and be stored as YEN.
                            if (title.Length == 3)
                            {
                                currencyCode = title;
                            }
                        }
                    }

                    // Decode the description
                    var descriptionNode = item.SelectSingleNode("description");

                    if (descriptionNode != null)
                    {
                        string description = descriptionNode.InnerText;

                        if (!string.IsNullOrEmpty(description))
                        {
                            // For a description like 1 USD = 0.92 EUR, the text after the first
                            // equals sign is trimmed to 0.92 EUR and then cut at the first space
                            // to 0.92. With no equals sign the whole description is used.
                            var indexOfFirstEquals = description.IndexOf("=", StringComparison.Ordinal);
                            if (indexOfFirstEquals > -1)
                            {
                                description = description.Substring(indexOfFirstEquals + 1).Trim();
                            }

                            var indexOfNextSpace = description.IndexOf(" ", StringComparison.Ordinal);
                            if (indexOfNextSpace > -1)
                            {
                                description = description.Substring(0, indexOfNextSpace);
                            }

                            try
                            {
                                // Invariant culture makes the dot the decimal separator whatever
                                // the machine's locale.
                                exchangeRate = Double.Parse(description, CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                // A value that will not parse becomes zero, which drops this item
                                // instead of failing the whole feed.
                                exchangeRate = 0.0;
                            }

                            if (!string.IsNullOrEmpty(currencyCode))
                            {
                                if (exchangeRate > 0.0)
                                {
                                    // When the feed repeats a currency, the later item's rate
                                    // replaces the earlier one.
                                    if (_rates.ContainsKey(currencyCode.ToUpper()))
                                    {
                                        // To avoid errors of duplicates, just overwrite.
                                        _rates[currencyCode.ToUpper()] = exchangeRate;
                                    }
                                    else
                                    {
                                        _rates.Add(currencyCode.ToUpper(), exchangeRate);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check if a particular rate exists
        /// </summary>
        /// <param name="countryCode"></param>
        /// <returns></returns>
        public bool ExchangeRateExists(string countryCode)
        {
            // The lookup code is upper-cased to match the stored keys; a null code throws.
            return _rates.ContainsKey(countryCode.ToUpper());
        }

        /// <summary>
        /// Gets a currency exchange rate
        /// </summary>
        /// <param name="countryCode"></param>
        /// <returns></returns>
        public double ExchangeRate(string countryCode)
        {
            // Throws KeyNotFoundException for a code that is not in the table, so callers check
            // ExchangeRateExists first.
            return _rates[countryCode.ToUpper()];
        }

        public bool ExchangeRatesExist()
        {
            return _rates.Count > 0;
        }

        public bool AllExchangeRatesExist(List<string> countryCodes)
        {
            // An empty list returns true; the first missing code returns false straight away.
            foreach (var countryCode in countryCodes)
            {
                if (!_rates.ContainsKey(countryCode.ToUpper()))
                {
                    return false;
                }
            }

            return true;
        }

        public int ExchangeRateCount()
        {
            return _rates.Count;
        }
    }
}
