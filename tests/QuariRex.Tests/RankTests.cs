using System.Collections.Generic;
using evdaro.Competition;
using Xunit;

namespace QuariRex.Tests
{
    public class RankTests
    {
        [Fact]
        public void TiedRankIsMarkedAndNoRankIsEmpty()
        {
            // A default Rank prints as an empty string.
            Assert.Equal("", new Rank().ToString());
            Assert.Equal("3", new Rank(3).ToString());
            // With a tie, ToString(true) adds "=" before the number and "." after it.
            Assert.Equal("=3.", new Rank(3, true).ToString(true));
        }

        [Fact]
        public void CopiedRankKeepsPhotofinish()
        {
            Assert.True(new Rank(new Rank(2, true, false, true)).IsPhotofinish);
        }

        [Fact]
        public void SorterPutsMissingRanksAndTimesLast()
        {
            var list = new List<Competitor>
            {
                new Competitor { Bib = 1, FinishRank = new Rank(0) },
                new Competitor { Bib = 2, FinishRank = new Rank(2) },
                new Competitor { Bib = 3, FinishRank = new Rank(1) },
            };
            // Rank 0 counts as no rank and sorts after 1 and 2.
            list.Sort((x, y) => Sorter.SortRank(x.FinishRank.Value, y.FinishRank.Value));
            Assert.Equal(new[] { 3, 2, 1 }, list.ConvertAll(c => c.Bib));

            // "59.9" is 599000 and "1:00.5" is 60.5 s, so 605000; null sorts last.
            var times = new List<Time> { null, new Time(0), new Time("1:00.5", false), new Time("59.9", false) };
            times.Sort(Sorter.SortTime);
            Assert.Equal(599000, times[0].Value);
            Assert.Equal(605000, times[1].Value);
            Assert.Null(times[3]);
            Assert.True(Sorter.SortState(0, 2) < 0);
            // More laps rank first.
            Assert.True(Sorter.SortLaps(5, 3) < 0);
            Assert.True(Sorter.SortTiesByPoints(new List<int> { 3, 5 }, new List<int> { 5, 2 }) < 0);
        }

        [Fact]
        public void IocCodesGiveIsoCodes()
        {
            Assert.Equal("DE", NationsHelper.FromIocToIso("GER"));
            Assert.Equal("FI", NationsHelper.FromIocToIso("FIN"));
            // Lower-case codes are accepted.
            Assert.Equal("CN", NationsHelper.FromIocToIso("chn"));
            Assert.Equal("GT", NationsHelper.FromIocToIso("GUA"));
            // An unknown code comes back unchanged.
            Assert.Equal("XYZ", NationsHelper.FromIocToIso("XYZ"));
        }
    }
}
