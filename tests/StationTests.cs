/*
 * Checks that the app's station detection tells the fixture's Station apart from other endpoints.
 * VerifyIsVistation and the internal Utils search helpers are each run against the Station, the
 * Cloud's enter.php page and a closed port. The StandInFixture is shared by the whole class, so
 * both tests use the same running servers.
 */
using System.Threading.Tasks;
using ViSTATION.Util.local;
using Xunit;

namespace ViSTATION.Tests
{
    public class StationTests : IClassFixture<StandInFixture>
    {
        private readonly StandInFixture standIn;

        public StationTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public async Task CheckUrlTellsAStationFromAnotherServerAndAClosedPort()
        {
            var verify = new VerifyIsVistation();

            VerifyIsVistation.Info station = await verify.CheckUrlAsync(standIn.StationUrl);
            // The cloud page answers over HTTP without being a station, which separates
            // NoViSTATION from NotAvailable, and loopback port 1 is expected to refuse the
            // connection.
            VerifyIsVistation.Info other = await verify.CheckUrlAsync(standIn.CloudUrl + "/enter.php?app_login_start=none");
            VerifyIsVistation.Info closed = await verify.CheckUrlAsync("http://127.0.0.1:1");

            Assert.Equal(VerifyIsVistation.Result.IsViStation, station.result);
            Assert.Equal(StandInFixture.Name, station.name);
            Assert.Equal(StandInFixture.Mac, station.mac);
            Assert.Equal(VerifyIsVistation.Result.NoViSTATION, other.result);
            Assert.Equal(VerifyIsVistation.Result.NotAvailable, closed.result);
        }

        /// <summary>
        /// Utils is internal, and the Mono runtime can't read the app's friend-assembly list (its
        /// assembly attributes name WPF types), so the search helpers are called by reflection.
        /// </summary>
        private static object CallUtils(string method, params object[] arguments)
        {
            // GetType returns null if the type name changes, and GetMethod(string) finds only
            // public methods and throws on overloads. Invoke with a null target works only because
            // these helpers are static.
            return typeof(Preferences).Assembly.GetType("ViSTATION.Utils").GetMethod(method).Invoke(null, arguments);
        }

        private static string Field(object info, string name)
        {
            // The info type is not visible at compile time, so its public field is read by
            // reflection, and the cast requires the field to be a string.
            return (string)info.GetType().GetField(name).GetValue(info);
        }

        [Fact]
        public void NetworkSearchFindsTheStationOnly()
        {
            Assert.True((bool)CallUtils("SendPing", standIn.StationUrl, 1000));
            object info = CallUtils("UrlIsViSTATION", standIn.StationUrl);

            Assert.Equal(StandInFixture.Name, Field(info, "name"));
            Assert.Equal(standIn.StationUrl.Replace("http://", ""), Field(info, "ip"));
            Assert.Equal(StandInFixture.Mac, Field(info, "mac"));
            Assert.False((bool)CallUtils("SendPing", "http://127.0.0.1:1", 1000));
            // A reply from a server that is not a station is expected to give null rather than an
            // info object with empty fields.
            Assert.Null(CallUtils("UrlIsViSTATION", standIn.CloudUrl + "/enter.php?app_login_start=none"));
        }
    }
}
