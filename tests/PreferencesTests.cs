using System.Linq;
using ViSTATION.Preference;
using Xunit;

namespace ViSTATION.Tests
{
    public class PreferencesTests : PreferencesFixture
    {
        [Fact]
        public void LoadWithoutFileCreatesOneDefaultStationAsCurrent()
        {
            Preferences.Load();

            ViStationData station = Preferences.getVistationList().Single();
            Assert.Equal(0, station.ID);
            Assert.Equal(ViStationData.DEFAULT_URL, station.Network.URL);
            Assert.Same(station, Preferences.CurrentVistation.get());
        }
    }
}
