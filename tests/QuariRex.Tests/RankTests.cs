using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    public class RankTests
    {
        [Fact]
        public void TiedRankIsMarkedAndNoRankIsEmpty()
        {
            Assert.Equal("", new Rank().ToString());
            Assert.Equal("3", new Rank(3).ToString());
            Assert.Equal("=3.", new Rank(3, true).ToString(true));
        }
    }
}
