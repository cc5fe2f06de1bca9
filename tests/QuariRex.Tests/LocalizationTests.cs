using Xunit;

namespace QuariRex.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void StringsPropertyGivesItsText()
        {
            Assert.Equal("Helligkeit", QuariRex.Localization.Strings.Brightness);
            Assert.Equal("AlgendsData", QuariRex.Localization.Strings.AlgendsDataFolder);
            Assert.Equal("Enabled", evdaro.Wpf.Strings.Enabled);
        }
    }
}
