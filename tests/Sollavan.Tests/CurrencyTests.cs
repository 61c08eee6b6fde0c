using System.Reflection;
using Core;
using Xunit;

namespace Sollavan.Tests
{
    [Collection("Core")]
    public class CurrencyTests
    {
        public CurrencyTests(CoreFixture fixture)
        {
            // Other tests of the collection start the program, which points CurrencyManager at its own iso.s3db, and
            // leave the rates they read in Core's memory cache.
            new CoreFixture();
            ((System.Collections.IDictionary)typeof(MemoryCache).GetField("MemoryCacheStore", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        }

        [Fact]
        public void PriceIsConvertedWithTheStoredRate()
        {
            Assert.Equal(12.5, CurrencyManager.ConvertPriceToCurrency(10, "GBP", "EUR"), 6);
            Assert.Equal("€", CurrencyManager.GetCurrencySymbol("EUR"));
            Assert.Equal("GBP", CurrencyManager.GetCurrencyCodeFromSymbol("£"));
        }
    }
}
