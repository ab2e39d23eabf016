using System.Net.Http;
using System.Threading.Tasks;
using ViSTATION.Util.local;
using Xunit;

namespace ViSTATION.Tests
{
    public class AutoLoginTests : StandInStationFixture
    {
        public AutoLoginTests(StandInFixture standIn) : base(standIn)
        {
        }

        private void Initialize()
        {
            new AutoLogin().Initialize();
            // The test waits until the current station's LoginKey is filled in, because every
            // later assert and Run depend on that key.
            StandInFixture.WaitFor(() => station.Login.LoginKey != "");
        }

        [Fact]
        public async Task InitializeStoresALoginKeyAndRunSignsInWithIt()
        {
            Initialize();
            Assert.Equal(32, station.Login.LoginKey.Length);
            Assert.NotEqual("", station.Info.ProjectUUID);

            string url = await new AutoLogin().Run(standIn.StationUrl);

            Assert.StartsWith(standIn.StationUrl + "?darkMode=False&auto_login=", url);
            using (var client = new HttpClient())
            using (HttpResponseMessage page = await client.GetAsync(url))
            {
                Assert.Equal("/start.htm", page.RequestMessage.RequestUri.AbsolutePath);
            }
        }

        [Fact]
        public async Task AnotherProjectOrNoLoginKeyGivesThePlainUrl()
        {
            Initialize();
            // A different UUID makes the stored key belong to another project than the one the
            // station entry now names.
            station.Info.ProjectUUID = "another project";

            string url = await new AutoLogin().Run(standIn.StationUrl);

            Assert.Equal(standIn.StationUrl + "?darkMode=False", url);
            // Run is expected to drop the stored key as well as leave auto_login out of the URL.
            Assert.Equal("", station.Login.LoginKey);

            Preferences.preferencesSettings.SetDarkMode(true);
            // With no key left, the URL is only the address plus the dark-mode flag, which now
            // reads True.
            Assert.Equal("http://127.0.0.1:1?darkMode=True", await new AutoLogin().Run("http://127.0.0.1:1"));
        }
    }
}
