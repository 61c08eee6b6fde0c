using Core;
using Xunit;

namespace Sollavan.Tests
{
    [Collection("Core")]
    public class CurrencyTests
    {
        public CurrencyTests(CoreFixture fixture)
        {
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
