/*
 * Exercises remote-access pairing and login against the fixture's servers. Register walks the
 * station's registration endpoints and stores the returned device id and user code on the current
 * station, and ViConnectApi.PostLogin then reads that station. The tests check the token state
 * after a login and after a refresh, the null result without a valid pairing, and that the
 * one-time token passes through the cloud's enter.php start and enter steps.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ViSTATION.Util.cloud;
using ViSTATION.Util.http;
using ViSTATION.Util.local;
using Xunit;

namespace ViSTATION.Tests
{
    public class RemoteAccessTests : StandInStationFixture
    {
        public RemoteAccessTests(StandInFixture standIn) : base(standIn)
        {
        }

        /// <summary>
        /// The three requests of DialogRegisterRemoteAccess, with the code read off the station's
        /// display, then the pair stored as the dialog stores it.
        /// </summary>
        private async Task Register()
        {
            var station = new HttpHandler(standIn.StationUrl);
            // The token from this reply ties the next two requests to the same registration, and
            // the code sent with it is read from the station's display.
            var (_, _, init) = await station.SendPOST("?init_register_app=true&name=PC&id=Windows-PC-1&meta=e30=");
            string token = (string)JObject.Parse(init)["token"];
            var (_, _, entered) = await station.SendPOST("?enter_registration_code=true&code=" + standIn.Station.Display + "&token=" + token);
            // Any reply other than "ok" stops the test here, before login data is asked for on an
            // unconfirmed registration.
            Assert.Equal("ok", entered);
            var (_, _, loginData) = await station.SendPOST("?get_registration_login_data=true&token=" + token);
            JObject pair = JObject.Parse(loginData);
            // The pair goes onto the fixture's current station, the same object that PostLogin
            // receives.
            this.station.RemoteAccess.SetLoginData((string)pair["deviceId"], (string)pair["userCode"]);
        }

        [Fact]
        public async Task PostLoginAfterRegistrationReturnsAOneTimeTokenAndRefreshesAStaleToken()
        {
            await Register();

            string oneTimeToken = await new ViConnectApi().PostLogin(station);

            Assert.False(string.IsNullOrEmpty(oneTimeToken));
            // After a successful login the test expects the user code to be cleared and both
            // tokens to be filled.
            Assert.Equal("", station.RemoteAccess.UserCode);
            Assert.NotEqual("", station.RemoteAccess.Token);
            Assert.NotEqual("", station.RemoteAccess.RefreshToken);

            string refreshToken = station.RemoteAccess.RefreshToken;
            // Overwriting the access token makes the second login depend on the refresh token, and
            // the assertion below requires a different refresh token afterwards.
            station.RemoteAccess.Token = "stale";
            Assert.False(string.IsNullOrEmpty(await new ViConnectApi().PostLogin(station)));
            Assert.NotEqual(refreshToken, station.RemoteAccess.RefreshToken);
        }

        [Fact]
        public async Task PostLoginWithoutPairingOrWithAnUnknownCodeReturnsNull()
        {
            Assert.Null(await new ViConnectApi().PostLogin(station));

            // A device id with a user code the cloud does not know must also yield null.
            station.RemoteAccess.SetLoginData("Windows-PC-1", "unknown");
            Assert.Null(await new ViConnectApi().PostLogin(station));
        }

        [Fact]
        public async Task TheRemoteStationAcceptsTheLoginParameter()
        {
            await Register();
            // Trim strips surrounding double quotes, because the token is placed raw into the
            // query strings below.
            string oneTimeToken = (await new ViConnectApi().PostLogin(station)).Trim('"');
            var enter = new HttpHandler(standIn.CloudUrl + "/enter.php");
            // The same start request is sent twice: the first reply is expected to report
            // "loading", and only the second is read for the secret.
            var (_, _, loading) = await enter.SendPOST("?app_login_start=" + oneTimeToken);
            var (_, _, valid) = await enter.SendPOST("?app_login_start=" + oneTimeToken);
            Assert.Equal("loading", (string)JObject.Parse(loading)["status"]);
            string secret = (string)JObject.Parse(valid)["secret"];

            string user = new AutoLogin().GetRemoteAccessLoginParameter(secret);

            // A plain HttpClient is enough because CloudUrl already points at the loopback port,
            // and only the status code is checked, not the page content.
            using (var client = new HttpClient())
            using (HttpResponseMessage page = await client.GetAsync(standIn.CloudUrl + "/enter.php?app_login_enter=" + oneTimeToken + "&user=" + user + "&darkMode=False"))
            {
                Assert.True(page.IsSuccessStatusCode);
            }
        }
    }
}
