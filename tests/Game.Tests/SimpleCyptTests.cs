/*
 * Checks that SimpleCypt.Cypt under a freshly refreshed key changes a value and Decypt restores
 * it.
 */
using Xunit;

namespace Game.Tests
{
    public class SimpleCyptTests
    {
        [Fact]
        public void AHiddenValueReadsBackUnderANewKey()
        {
            SimpleCypt.RefreshKey();
            int hidden = SimpleCypt.Cypt(123456);
            Assert.NotEqual(123456, hidden);
            Assert.Equal(123456, SimpleCypt.Decypt(hidden));
        }
    }
}
